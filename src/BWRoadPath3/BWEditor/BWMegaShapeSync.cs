/*
 * Empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using LorbeNix;

namespace BWRoadPath3.BWEditor
{
	public class BWMegaShapeSync : MonoBehaviour 
	{
		
	}
}
