using System;

/// <summary>
/// The rank bar's category-state group as the scene sets it up (serialized beside the bar's
/// slider); the bar keeps it and reads nothing from it.
/// </summary>
[Serializable]
public class StateCategory
{
}
