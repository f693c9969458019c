/*
 * Represents a 3D path through oriented nodes, where each segment between consecutive nodes is
 * evaluated by DBezier using the shared curveSmooth. A place on the path is a continuous index:
 * its integer part picks the segment and its fraction is the position within that segment, and the
 * amount overloads scale [0, 1] onto it. Each constructor that accepts its nodes fills m_nodes and
 * then builds m_distances, a cumulative chord-length table sampled m_distanceResol times per
 * segment. SetNode rewrites that table from the node before the edited one. Distance queries
 * bisect the table to convert meters to a continuous index and back, and the projection methods
 * search the path near a given node to locate a target transform on it.
 */
using UnityEngine;
using System.Collections.Generic;		//Needed to use Lists.

namespace LorbeNix
{
  /// <summary>
  /// The class is Serializable and its private fields carry SerializeField, so Unity stores the
  /// node list, the cached count and the distance table with the owning object, and a deserialized
  /// spline keeps its table without running GenerateDistances again.
  /// </summary>
  [System.Serializable]
  public class DSpline3D
  {
    /// <summary>
    /// Cached node count, used as the loop bound and segment limit by most methods. The
    /// constructors set it together with m_nodes, and it stays at zero when construction is
    /// refused.
    /// </summary>
    [SerializeField]
    private int m_nodesCount;
    /// <summary>
    /// Control nodes in path order. Segment n runs from node n to node n + 1, and each node's
    /// rotation supplies the forward, right and up axes used for offsets and end tangents.
    /// </summary>
    [SerializeField]
    private List<DVirtualTransform> m_nodes = new List<DVirtualTransform>(0);

    /// <summary>
    /// Arc-length table: entry 0 is the start, followed by m_distanceResol entries per segment, so
    /// it holds 1 + resolution × (nodes − 1) entries and entry resolution × n sits at node n. With
    /// 3 nodes and resolution 10 there are 21 entries and entry 10 is node 1. fromStartMeters never
    /// decreases along the list, and the bisection in NearestMinorDistanceIndex relies on that.
    /// </summary>
    [SerializeField]
    private List<DSplineDistance> m_distances = new List<DSplineDistance>(0);
    /// <summary>
    /// Samples per segment. It is also the factor that converts between node and table indices in
    /// UpdateDistancesAt and GetPositionIndexOverSpline, so it must match the table's layout.
    /// </summary>
    [SerializeField]
    private int m_distanceResol = 10;

    private const float DefaultCurveSmooth = 0.6f;
    private const int DefaultDistResol = 10;
    /// <summary>
    /// Passed to every DBezier call along with the two segment nodes. It is a plain field, so
    /// assigning it later leaves m_distances holding lengths measured with the previous value.
    /// </summary>
    public float curveSmooth = DefaultCurveSmooth;


    #region CLASSES
    /// <summary>
    /// One sample of the arc-length table: the continuous index where it was taken, the summed
    /// chord length from the spline start up to it, and its world position, which the projection
    /// search compares against the target.
    /// </summary>
    [System.Serializable]
    public class DSplineDistance
    {
      public float continuousIndex;
      public float fromStartMeters;
      public Vector3 worldPos;

      public DSplineDistance(float continuousIndex, float fromStartMeters, Vector3 worldPos)
      {
        this.continuousIndex = continuousIndex;
        this.fromStartMeters = fromStartMeters;
        this.worldPos = worldPos;
      }
    }

    #endregion //CLASSES

    #region CONSTRUCTORS
    /// <summary>
    /// Builds from scene transforms, wrapping each one in a new DVirtualTransform. The resolution
    /// is stored as given here, whereas the other constructors clamp it to 1–50. With fewer than
    /// two nodes it logs and returns, leaving the node list and the table empty, so isValid reports
    /// false.
    /// </summary>
    public DSpline3D(Transform[] nodes, float curvatureSmooth, int distanceResolution = DefaultDistResol)
    {
      m_distanceResol = distanceResolution;
      curveSmooth = curvatureSmooth;
      m_nodes = new List<DVirtualTransform>(0);

      if(nodes.Length < 2)
      {
        DDebug.Log("DSpline3D: Spline construction fails. The spline no have enough points.");
        return;
      }

      m_nodesCount = nodes.Length;
      for(int n = 0; n < m_nodesCount; n++)
      {
        m_nodes.Add(new DVirtualTransform(nodes[n]));
      }

      // Must run after the nodes and m_nodesCount are set, because GenerateDistances samples the
      // curve through GetPositionAt.
      GenerateDistances(m_distanceResol);
    }

    /// <summary>
    /// Works like the Transform version, but it adds the passed elements to the list directly
    /// instead of constructing new ones, and it clamps the resolution to 1–50.
    /// </summary>
    public DSpline3D(DVirtualTransform[] nodes, float curvatureSmooth, int distanceResolution = DefaultDistResol)
    {
      m_distanceResol = Mathf.Clamp(distanceResolution, 1, 50);
      curveSmooth = curvatureSmooth;
      m_nodes = new List<DVirtualTransform>(0);

      if(nodes.Length < 2)
      {
        DDebug.Log("DSpline3D: Spline construction fails. The spline no have enough points.");
        return;
      }

      m_nodesCount = nodes.Length;
      for(int n = 0; n < m_nodesCount; n++)
      {
        m_nodes.Add(nodes[n]);
      }

      GenerateDistances(m_distanceResol);
    }

    /// <summary>
    /// The ref and List overloads share one path: validate the count, fill m_nodes through
    /// CreateSpline1_AddNodes, then set resolution and smoothing and build the table in
    /// CreateSpline2_SetExtraData. The steps must run in this order because the table sampling
    /// reads the nodes. With too few nodes nothing is set and the spline stays invalid.
    /// </summary>
    public DSpline3D(ref Transform[] nodes, float curvatureSmooth = DefaultCurveSmooth, int distanceResolution = DefaultDistResol)
    {
      bool success = AreNodesValid(nodes.Length);
      if(!success)
      {
        return;
      }

      CreateSpline1_AddNodes(ref nodes);
      CreateSpline2_SetExtraData(curvatureSmooth, distanceResolution);
    }

    public DSpline3D(List<Transform> nodes, float curvatureSmooth = DefaultCurveSmooth, int distanceResolution = DefaultDistResol)
    {
      bool success = AreNodesValid(nodes.Count);
      if(!success)
      {
        return;
      }

      CreateSpline1_AddNodes(nodes);
      CreateSpline2_SetExtraData(curvatureSmooth, distanceResolution);
    }

    public DSpline3D(ref DVirtualTransform[] nodes, float curvatureSmooth = DefaultCurveSmooth, int distanceResolution = DefaultDistResol)
    {
      bool success = AreNodesValid(nodes.Length);
      if(!success)
      {
        return;
      }

      CreateSpline1_AddNodes(ref nodes);
      CreateSpline2_SetExtraData(curvatureSmooth, distanceResolution);
    }

    /// <summary>
    /// CopyPathSection builds its result through this overload.
    /// </summary>
    public DSpline3D(List<DVirtualTransform> nodes, float curvatureSmooth = DefaultCurveSmooth, int distanceResolution = DefaultDistResol)
    {
      bool success = AreNodesValid(nodes.Count);
      if(!success)
      {
        return;
      }

      CreateSpline1_AddNodes(nodes);
      CreateSpline2_SetExtraData(curvatureSmooth, distanceResolution);
    }
    #endregion //CONSTRUCTORS

    #region GETTERS
    /// <summary>
    /// Stricter than IsValidSpline: it also requires at least two table entries, meaning
    /// GenerateDistances ran on a valid node list.
    /// </summary>
    public bool isValid
    {
      get
      {
        return ((m_nodes != null) && (m_nodes.Count >= 2) && (m_distances != null) && (m_distances.Count >= 2));
      }
    }

    public int distanceResolution
    {
      get
      {
        return m_distanceResol;
      }
    }

    /// <summary>
    /// Reads the list itself rather than the cached m_nodesCount.
    /// </summary>
    public int nodesCount
    {
      get
      {
        return m_nodes.Count;
      }
    }

    /// <summary>
    /// Total length is the last cumulative entry of the table; for 3 nodes at resolution 10 that is
    /// entry 20. It is zero when there are fewer than two nodes.
    /// </summary>
    public float metersLenght
    {
      get
      {
        if((m_nodes == null) || (m_nodes.Count < 2))
        {
          return 0.0f;
        }
        return m_distances[m_distances.Count - 1].fromStartMeters;
      }
    }

    /// <summary>
    /// Returns a new array on each call, so resizing or reordering the array does not change the
    /// spline. Change node values through SetNode so the table is updated.
    /// </summary>
    public DVirtualTransform[] nodes
    {
      get
      {
        return m_nodes.ToArray();
      }
    }

    /// <summary>
    /// Logs through Debug.Log rather than DDebug, and returns whether the count can form at least
    /// one segment.
    /// </summary>
    private bool AreNodesValid(int count)
    {
      if(count < 2)
      {
        Debug.Log("DSpline3D: Spline construction fails. The spline no have enough points.");
      }

      return (count >= 2);
    }

    /// <summary>
    /// Each CreateSpline1_AddNodes overload replaces m_nodes with a list sized to the input and
    /// wraps every element in a new DVirtualTransform, which keeps m_nodesCount and m_nodes.Count
    /// equal.
    /// </summary>
    private void CreateSpline1_AddNodes(ref Transform[] nodes)
    {
      m_nodesCount = nodes.Length;
      m_nodes = new List<DVirtualTransform>(m_nodesCount);
      for(int n = 0; n < m_nodesCount; n++)
      {
        m_nodes.Add(new DVirtualTransform(nodes[n]));
      }
    }
    private void CreateSpline1_AddNodes(List<Transform> nodes)
    {
      m_nodesCount = nodes.Count;
      m_nodes = new List<DVirtualTransform>(m_nodesCount);
      for(int n = 0; n < m_nodesCount; n++)
      {
        m_nodes.Add(new DVirtualTransform(nodes[n]));
      }
    }

    private void CreateSpline1_AddNodes(ref DVirtualTransform[] nodes)
    {
      m_nodesCount = nodes.Length;
      m_nodes = new List<DVirtualTransform>(m_nodesCount);
      for(int n = 0; n < m_nodesCount; n++)
      {
        m_nodes.Add(new DVirtualTransform(nodes[n]));
      }
    }
    private void CreateSpline1_AddNodes(List<DVirtualTransform> nodes)
    {
      m_nodesCount = nodes.Count;
      m_nodes = new List<DVirtualTransform>(m_nodesCount);
      for(int n = 0; n < m_nodesCount; n++)
      {
        m_nodes.Add(new DVirtualTransform(nodes[n]));
      }
    }

    /// <summary>
    /// Clamps the resolution to 1–50 before the table is built, so the sampling step 1/resolution
    /// stays between 0.02 and 1, then regenerates the whole table.
    /// </summary>
    private void CreateSpline2_SetExtraData(float curvatureSmooth, int distanceResolution)
    {
      m_distanceResol = Mathf.Clamp(distanceResolution, 1, 50);
      curveSmooth = curvatureSmooth;

      GenerateDistances(m_distanceResol);
    }
    #endregion //GETTERS

    #region INTERNAL METHODS
    /// <summary>
    /// Generates the distances.
    /// </summary>
    /// <param name="customResolution">Number of distances generated by node.</param>
    private void GenerateDistances(int customResolution)
    {
      // Starts from a fresh empty list, so a refused build leaves no entries behind.
      m_distances = new List<DSplineDistance>(0);

      if(m_nodesCount < 2)
      {
        return; //Can't get a curve with less that two points.
      }

      // Running chord-length sum. Each segment is split into customResolution equal steps of
      // continuous index, and the straight distance between consecutive samples is added; at
      // resolution 10, segment 1 is sampled at 1.1, 1.2 … 2.0. A sum of chords never exceeds the
      // arc length, and it comes closer with higher resolution.
      float fromStart = 0.0f;
      m_distances.Add(new DSplineDistance(0.0f, fromStart, GetPositionAt(0.0f)));

      float increment = 1.0f / customResolution;
      for(int n = 0; n < (m_nodesCount - 1); n++)
      {
        // cix restarts at 0 for each segment and advances by repeated addition, so the last sample
        // lands at n + to with to near 1 but not always exactly 1.
        float cix = 0;
        float to = 0.0f;

        for(int i = 0; i < customResolution; i++)
        {
          if(i >= customResolution)
          {
            to = 1.0f;
          }
          else
          {
            to = cix + increment;
          }

          Vector3 positionTo = GetPositionAt(n + to);
          fromStart += Vector3.Distance(GetPositionAt(n + cix), positionTo);
          m_distances.Add(new DSplineDistance(n + to, fromStart, positionTo));
          cix += increment;
        }
      }
    }

    /// <summary>
    /// Update the distances starting for a given node.
    /// </summary>
    /// <param name="index">Index.</param>
    private void UpdateDistancesAt(int index)
    {
      if(m_nodesCount < 2)
      {
        return; //Can't get a curve with less that two points.
      }

      // Recomputation starts one node before the edited one, because the segment ending at the
      // edited node changes shape too. For resolution 10 and index 3, startIndex is 2, the running
      // sum is seeded from entry 20 (node 2) and entries 21 onward are rewritten, while earlier
      // entries are kept.
      int startIndex = Mathf.Clamp(index - 1, 0, m_nodesCount - 1);
      float fromStart = m_distances[m_distanceResol * startIndex].fromStartMeters;

      float increment = 1.0f / m_distanceResol;
      int globalIndex = 0;

      for(int n = startIndex; n < (m_nodesCount - 1); n++)
      {
        float cix = 0;
        float to = 0.0f;

        for(int i = 0; i < m_distanceResol; i++)
        {
          if(i >= m_distanceResol)
          {
            to = 1.0f;
          }
          else
          {
            to = cix + increment;
          }

          Vector3 positionTo = GetPositionAt(n + to);
          fromStart += Vector3.Distance(GetPositionAt(n + cix), positionTo);

          // Uses the same layout as GenerateDistances: step i of segment n maps to entry
          // resolution × n + i + 1. Entries are overwritten in place, so the table size must
          // already match the node count.
          globalIndex = (m_distanceResol * n) + i + 1;
          m_distances[globalIndex].continuousIndex = n + to;
          m_distances[globalIndex].fromStartMeters = fromStart;
          m_distances[globalIndex].worldPos = positionTo;

          cix += increment;
        }
      }
    }

    /// <summary>
    /// Nearests the minor distance index.
    /// </summary>
    /// <returns>The distance index finded.</returns>
    /// <param name="metersFromStart">Meters from start.</param>
    private int NearestMinorDistanceIndex(float metersFromStart)
    {
      // Bisection over fromStartMeters that returns either the entry equal to the distance or the
      // lower entry of the pair that brackets it. Example with 21 entries and a distance between
      // entries 7 and 8: cuts at 10, 5, 7 and 8 narrow the range to [7, 8], and 7 is returned. The
      // cap of Count + 1 rounds only bounds the loop; bisection ends long before that.
      int loops = 0;
      bool end = false;
      int result = 0;

      int lastMax = m_distances.Count - 1;
      int lastMin = 0;
      int lastRange = lastMax - lastMin;
      int lastCut = lastRange / 2;

      while(!end && (loops <= (m_distances.Count)))
      {
        loops++;

        // Moving lastMin or lastMax to the cut keeps the distance between them, because the table
        // is sorted by meters.
        if(metersFromStart > m_distances[lastCut].fromStartMeters)
        {
          lastMin = lastCut;
        }
        else if(metersFromStart < m_distances[lastCut].fromStartMeters)
        {
          lastMax = lastCut;
        }
        else
        {
          end = true;
          result = lastCut;
        }

        lastRange = (lastMax - lastMin);
        lastCut = lastMin + (lastRange / 2);

        // A range of one means the two bracketing entries are adjacent; callers read lastMin + 1
        // as the upper entry.
        if(lastRange <= 1)
        {
          end = true;
          result = lastMin;
        }
      }
      return result;
    }

    /// <summary>
    /// Continuouses to distance index.
    /// </summary>
    /// <returns>The distance index.</returns>
    /// <param name="continuousIndex">Continuous index.</param>
    private int Continuous2DistanceIndex(float continuousIndex)
    {
      // Maps a continuous index to the table entry at or just below it. The factor uses integer
      // division but is exact, because the table holds resolution × (nodes − 1) + 1 entries. With
      // resolution 10, index 1.37 gives 13.7 and therefore entry 13.
      continuousIndex = Mathf.Clamp(continuousIndex, 0.0f, (m_nodesCount - 1));
      float cixToDisFactor = (m_distances.Count - 1) / (m_nodesCount - 1);
      float distanceCix = continuousIndex * cixToDisFactor;
      return (int)distanceCix;
    }

    /// <summary>
    /// Determines whether this instance is valid spline.
    /// </summary>
    /// <returns><c>true</c> if this instance is valid spline; otherwise, <c>false</c>.</returns>
    private bool IsValidSpline()
    {
      // Checks only the node list, unlike isValid, which also checks the table.
      if(m_nodes == null)
      {
        return false;
      }
      if(m_nodes.Count < 2)
      {
        return false;
      }
      return true;
    }
    #endregion //INTERNAL METHODS

    #region PUBLIC METHODS
    /// <summary>
    /// Sets a node of the spline. 
    /// </summary>
    /// <param name="index">Index of the node.</param>
    /// <param name="positionAndRotation">New position and rotation for the node.</param>
    public void SetNode(int index, Transform positionAndRotation)
    {
      // Changes the node in place, then rebuilds the table from the preceding node onward so
      // distance queries reflect the new shape. An index outside the list throws from the list
      // indexer.
      m_nodes[index].SetValues(positionAndRotation);
      UpdateDistancesAt(index);
    }
    public void SetNode(int index, Vector3 position, Quaternion rotation)
    {
      m_nodes[index].position = position;
      m_nodes[index].rotation = rotation;
      UpdateDistancesAt(index);
    }


    /// <summary>
    /// Gets the curve tangents of a segment between two nodes.
    /// </summary>
    /// <param name="fromNodeIndex">Node index From</param>
    /// <param name="tangentFrom">To index curve</param>
    /// <param name="tangentTo">To index curve</param>
    public void GetSegmentSmoothTangents(int fromNodeIndex, ref Vector3 tangentFrom, ref Vector3 tangentTo)
    {
      // fromNodeIndex must be at most nodes − 2, because the segment's end node is read at
      // fromNodeIndex + 1.
      DBezier.GetSmoothTangents(
        m_nodes[fromNodeIndex], 
        m_nodes[fromNodeIndex + 1],
        curveSmooth,
        ref tangentFrom,
        ref tangentTo
      );
    }

    /// <summary>
    /// Update controller Points based in the spline points and a point.
    /// </summary>
    /// <param name="index">Index.</param>
    public void GetNodeInfo(
      int index, 
      ref Vector3 position,
      ref Vector3 backTangent,
      ref Vector3 frontTangent,
      ref Quaternion rotation
    )
    {
      // Collects what a node handle needs: the node's pose and the tangents on each side. An inner
      // node takes its back tangent from the segment ending there and its front tangent from the
      // segment starting there; tmpVector receives the other node's tangent, which is discarded.
      position = m_nodes[index].position;
      rotation = m_nodes[index].rotation;
      Vector3 tmpVector = Vector3.zero;

      if(index <= 0)
      {
        // The first node has no incoming segment, so its back tangent is the reversed forward
        // axis.
        backTangent = -m_nodes[index].forward;
        DBezier.GetSmoothTangents(
          m_nodes[index],
          m_nodes[index + 1],
          curveSmooth,
          ref frontTangent,
          ref tmpVector
        );
      }
      else if(index >= (m_nodesCount - 1))
      {
        DBezier.GetSmoothTangents(
          m_nodes[index - 1],
          m_nodes[index],
          curveSmooth,
          ref tmpVector,
          ref backTangent
        );
        // The last node has no outgoing segment, so its front tangent is its forward axis.
        frontTangent = m_nodes[index].forward;
      }
      else
      {
        DBezier.GetSmoothTangents(
          m_nodes[index - 1],
          m_nodes[index],
          curveSmooth,
          ref tmpVector,
          ref backTangent
        );
        DBezier.GetSmoothTangents(
          m_nodes[index],
          m_nodes[index + 1],
          curveSmooth,
          ref frontTangent,
          ref tmpVector
        );
      }
    }


    /// <summary>
    /// Copy a section of the path inside a new Path
    /// </summary>
    /// <returns>New path</returns>
    /// <param name="fromNodeIndex">From node index</param>
    /// <param name="toNodeIndex">To node index</param>
    /// <param name="xyOffset">xy offset.</param>
    public DSpline3D CopyPathSection(float fromContinuousIndex, float toContinuousIndex, Vector2 xyOffset)
    {
      // Returns null when the range is empty or reversed. The bounds are then clamped to the
      // spline, so a range reaching past either end is cut at the end node.
      if((m_nodesCount < 2) || (toContinuousIndex <= fromContinuousIndex))
      {
        return null; //No correct continuous indexes
      }
      fromContinuousIndex   = Mathf.Max(fromContinuousIndex, 0);
      toContinuousIndex     = Mathf.Min(toContinuousIndex, (m_nodesCount - 1));

      List<DVirtualTransform> tmpNodes = new List<DVirtualTransform>(0);
  
      // Ceil and floor find the whole nodes inside the range. From 0.5 to 2.0 gives nodes 1 and 2:
      // a sample at 0.5 is added, then nodes 1 and 2, and there is no end sample because 2.0 is
      // itself a node. From 1.2 to 1.7 gives lower 2 and upper 1, so the else branch keeps only
      // the two interpolated ends.
      int lowerNode = Mathf.CeilToInt(fromContinuousIndex);
      int upperNode = Mathf.FloorToInt(toContinuousIndex);

      if(upperNode >= lowerNode)
      {
        DVirtualTransform tmpPosAndRot;

        if(lowerNode != fromContinuousIndex)
        {
          tmpPosAndRot = GetPosAndRotAt(fromContinuousIndex);
          // Each point is shifted by xyOffset along its own right and up axes and keeps its
          // rotation, so the copy's points sit at that offset from the source.
          tmpNodes.Add(new DVirtualTransform((tmpPosAndRot.position + (tmpPosAndRot.up * xyOffset.y) + (tmpPosAndRot.right * xyOffset.x)), tmpPosAndRot.rotation));
        }
          
        for(int n = lowerNode; n <= upperNode; n++)
        {
          tmpPosAndRot = m_nodes[n];
          tmpNodes.Add(new DVirtualTransform((tmpPosAndRot.position + (tmpPosAndRot.up * xyOffset.y) + (tmpPosAndRot.right * xyOffset.x)), tmpPosAndRot.rotation));
        }

        if(upperNode != toContinuousIndex)
        {
          tmpPosAndRot = GetPosAndRotAt(toContinuousIndex);
          tmpNodes.Add(new DVirtualTransform((tmpPosAndRot.position + (tmpPosAndRot.up * xyOffset.y) + (tmpPosAndRot.right * xyOffset.x)), tmpPosAndRot.rotation));
        }
      }
      else
      {
        DVirtualTransform tmpPosAndRot = GetPosAndRotAt(fromContinuousIndex);
        tmpNodes.Add(
          new DVirtualTransform(
            (tmpPosAndRot.position + (tmpPosAndRot.up * xyOffset.y) + (tmpPosAndRot.right * xyOffset.x)),
            tmpPosAndRot.rotation
          )
        );
        tmpPosAndRot = GetPosAndRotAt(toContinuousIndex);
        tmpNodes.Add(
          new DVirtualTransform(
            (tmpPosAndRot.position + (tmpPosAndRot.up * xyOffset.y) + (tmpPosAndRot.right * xyOffset.x)),
            tmpPosAndRot.rotation
          )
        );
      }

      // The copy reuses this spline's smoothing and resolution and builds its own table. Its
      // continuous indices count from its own first point, not from fromContinuousIndex.
      return new DSpline3D(tmpNodes, curveSmooth, m_distanceResol);
    }

    /// <summary>
    /// Uses the same node selection as the offset overload but does not shift points. Whole nodes
    /// become new DVirtualTransform values built from position and rotation, and interpolated ends
    /// come from GetPosAndRotAt.
    /// </summary>
    public DSpline3D CopyPathSection(float fromContinuousIndex, float toContinuousIndex)
    {
      if((m_nodesCount < 2) || (toContinuousIndex <= fromContinuousIndex))
      {
        return null; //No correct continuous indexes
      }
      fromContinuousIndex = Mathf.Max(fromContinuousIndex, 0);
      toContinuousIndex = Mathf.Min(toContinuousIndex, (m_nodesCount - 1));

      List<DVirtualTransform> tmpNodes = new List<DVirtualTransform>(0);

      int lowerNode = Mathf.CeilToInt(fromContinuousIndex);
      int upperNode = Mathf.FloorToInt(toContinuousIndex);

      if(upperNode >= lowerNode)
      {
        if(lowerNode != fromContinuousIndex)
        {
          tmpNodes.Add(GetPosAndRotAt(fromContinuousIndex));
        }

        for(int n = lowerNode; n <= upperNode; n++)
        {
          tmpNodes.Add(new DVirtualTransform(m_nodes[n].position, m_nodes[n].rotation));
        }

        if(upperNode != toContinuousIndex)
        {
          tmpNodes.Add(GetPosAndRotAt(toContinuousIndex));
        }
      }
      else
      {
        tmpNodes.Add(GetPosAndRotAt(fromContinuousIndex));
        tmpNodes.Add(GetPosAndRotAt(toContinuousIndex));
      }

      return new DSpline3D(tmpNodes, curveSmooth, m_distanceResol);
    }
    #endregion //PUBLIC METHODS

    #region QUERY METHODS
    public Vector3 GetPositionAt(float continuousIndex, Vector2 xyOffset)
    {
      if(!IsValidSpline())
      {
        // A spline with too few nodes yields the origin instead of throwing.
        return Vector3.zero;
      }

      // Splits the continuous index into a segment and a local parameter, so index 1.25 gives
      // segment 1 at 0.25. The end of the spline is folded into the last segment at 1.0: with 4
      // nodes, index 3 gives segment 2 at 1.0 rather than a segment 3 that has no end node.
      continuousIndex = Mathf.Clamp(continuousIndex, 0.0f, (m_nodesCount - 1));
      int nodeCix = (int)continuousIndex;
      if(continuousIndex >= (m_nodesCount - 1))
      {
        nodeCix = (m_nodesCount - 2);
      }
      int nextNodeCix = nodeCix + 1;
      float localCix = continuousIndex - nodeCix;

      return DBezier.Bezier4Offset(
        m_nodes[nodeCix], 
        m_nodes[nextNodeCix],
        xyOffset, 
        localCix,
        curveSmooth
      );
    }

    public Vector3 GetPositionAt(float continuousIndex)
    {
      return GetPositionAt(continuousIndex, Vector2.zero);
    }

    /// <summary>
    /// Uses the same segment split as GetPositionAt, with the rotation taken from
    /// DBezier.Bezier4Rotation; returns identity when there are too few nodes.
    /// </summary>
    public Quaternion GetRotationAt(float continuousIndex)
    {
      if(!IsValidSpline())
      {
        return Quaternion.identity;
      }

      continuousIndex = Mathf.Clamp(continuousIndex, 0.0f, (m_nodesCount - 1));
      int nodeCix = (int)continuousIndex;
      if(continuousIndex >= (m_nodesCount - 1))
      {
        nodeCix = (m_nodesCount - 2);
      }
      int nextNodeCix = nodeCix + 1;
      float localCix = continuousIndex - nodeCix;

      return DBezier.Bezier4Rotation(
        m_nodes[nodeCix], 
        m_nodes[nextNodeCix],
        localCix,
        curveSmooth
      );
    }

    /// <summary>
    /// Gets the position and rotation at index, including a offset in each axis.
    /// </summary>
    /// <returns>The position and rotation point and rotation at index.</returns>
    /// <param name="continuousIndex">Continuous index.</param>
    /// <param name="xyOffset">xy offset.</param>
    public DVirtualTransform GetPosAndRotAt(float continuousIndex, Vector2 xyOffset)
    {
      if(!IsValidSpline())
      {
        return new DVirtualTransform();
      }

      // Performs the segment split once and fills both parts from it; a spline with too few nodes
      // yields a default DVirtualTransform.
      DVirtualTransform result = new DVirtualTransform();
      continuousIndex = Mathf.Clamp(continuousIndex, 0.0f, (m_nodesCount - 1));
      int nodeCix = (int)continuousIndex;
      if(continuousIndex >= (m_nodesCount - 1))
      {
        nodeCix = (m_nodesCount - 2);
      }
      int nextNodeCix = nodeCix + 1;
      float localCix = continuousIndex - nodeCix;

      result.rotation = DBezier.Bezier4Rotation(
        m_nodes[nodeCix], 
        m_nodes[nextNodeCix],
        localCix, 
        curveSmooth
      );
      result.position = DBezier.Bezier4Offset(
        m_nodes[nodeCix], 
        m_nodes[nextNodeCix],
        xyOffset, 
        localCix,
        curveSmooth
      );

      return result;
    }

    public DVirtualTransform GetPosAndRotAt(float continuousIndex)
    {
      return GetPosAndRotAt(continuousIndex, Vector2.zero);
    }
    public float GetCurveAngleOverSurfaceAt(float continuousIndex, float distanceRange, Vector2 xyNormal)
    {
      if(!IsValidSpline())
      {
        return 0;
      }

      // Measures bending by comparing the chord arriving from distanceRange meters back with the
      // chord leaving to distanceRange meters ahead, both located through the distance table. The
      // floor of 0.001 keeps the chords from shrinking to zero length. Near the ends
      // GetPositionByDistance clamps, so one chord can be shorter than the other.
      distanceRange = Mathf.Max(0.001f, distanceRange);
      float metersFromStart = GetDistance(continuousIndex);
      DVirtualTransform nodeAtIx = GetPosAndRotAt(continuousIndex);
      Vector3 upDirection = nodeAtIx.position - GetPositionByDistance(metersFromStart - distanceRange);
      Vector3 downDirection = GetPositionByDistance(metersFromStart + distanceRange) - nodeAtIx.position;


      // The end points report no bend; this check runs after the chords are already computed.
      if((continuousIndex <= 0.0f) || (continuousIndex >= (m_nodesCount - 1)))
      {
        return 0.0f;
      }

      // A zero xyNormal gives the unsigned angle in degrees. Otherwise the sign comes from
      // DVector.SignedAngleOverSurface, using a normal built from the node's right and up axes
      // weighted by xyNormal; for example, (0, 1) uses the up axis.
      if((xyNormal.x == 0.0f) && (xyNormal.y == 0.0f))
      {
        return Vector3.Angle(upDirection, downDirection);
      }
      else
      {
        return DVector.SignedAngleOverSurface(
          upDirection, downDirection,
          ((nodeAtIx.right * xyNormal.x) + (nodeAtIx.up * xyNormal.y))
        );
      }
    }
    public float GetCurveAngleAt(float continuousIndex, float distanceRange)
    {
      return GetCurveAngleOverSurfaceAt(continuousIndex, distanceRange, Vector2.zero);
    }


    /// <summary>
    /// Get the position a given amount of the path in the range [0.0 - 1.0].
    /// </summary>
    /// <returns>The position.</returns>
    /// <param name="amount">Amount from the start [0.0 - 1.0].</param>
    public Vector3 GetPosition(float amount, Vector2 xyOffset)
    {
      // amount is a fraction of node indices, not of length. With 5 nodes, 0.5 maps to index 2,
      // the middle node, which is the midpoint in meters only when all segments have equal length;
      // the ByDistance methods give metric placement.
      amount              = Mathf.Clamp01(amount);
      float continuousIndex   = (amount * (m_nodesCount - 1));
      return GetPositionAt(continuousIndex, xyOffset);
    }
    public Vector3 GetPosition(float amount)
    {
      return GetPosition(amount, Vector2.zero);
    }

    /// <summary>
    /// Get the rotation at a given amount of the path in the range [0.0 - 1.0].
    /// </summary>
    /// <returns>The rotation.</returns>
    /// <param name="amount">Amount from the start [0.0 - 1.0].</param>
    public Quaternion GetRotation(float amount)
    {
      amount              = Mathf.Clamp01(amount);
      float continuousIndex   = (amount * (m_nodesCount - 1));
      return GetRotationAt(continuousIndex);
    }


    /// <summary>
    /// Gets the position and rotation at a given amount of the path in the range [0.0 - 1.0] including offsets.
    /// </summary>
    /// <returns>The position and rotation.</returns>
    /// <param name="amount">Amount from the start [0.0 - 1.0].</param>
    /// <param name="xyOffset">Offsets the position by right and up vector.</param>
    public DVirtualTransform GetPosAndRot(float amount, Vector2 xyOffset)
    {
      amount              = Mathf.Clamp01(amount);
      float continuousIndex   = (amount * (m_nodesCount - 1));
      return GetPosAndRotAt(continuousIndex, xyOffset);
    }

    /// <summary>
    /// Gets the position and rotation at a given amount of the path in the range [0.0 - 1.0].
    /// </summary>
    /// <returns>The position and rotation at amount.</returns>
    /// <param name="amount">Amount from the start [0.0 - 1.0].</param>
    public DVirtualTransform GetPosAndRot(float amount)
    {
      return GetPosAndRot(amount, Vector2.zero);
    }

    public float GetCurveAngleOverSurface(float amount, float distanceRange, Vector2 xyNormal)
    {
      // Uses the same amount-to-index mapping as GetPosition, so the angle is sampled at a
      // node-index fraction rather than a length fraction.
      amount = Mathf.Clamp01(amount);
      float continuousIndex = (amount * (m_nodesCount - 1));
      return GetCurveAngleOverSurfaceAt(continuousIndex, distanceRange, xyNormal);
    }
    public float GetCurveAngle(float amount, float distanceRange)
    {
      return GetCurveAngleOverSurface(amount, distanceRange, Vector2.zero);
    }


    /// <summary>
    /// Gets the position at meters from start of the spline based in Continuous Index.
    /// </summary>
    /// <returns>The position at meters from start based in Continuous Index.</returns>
    /// <param name="metersFromStart">Meters from start.</param>
    /// <param name="xyOffset">Offsets the position by right and up vector.</param>
    public Vector3 GetPositionByDistance(float metersFromStart, Vector2 xyOffset)
    {
      if(!IsValidSpline())
      {
        return Vector3.zero;
      }

      // Converts meters to a continuous index through the table, so accuracy depends on
      // m_distanceResol.
      float continuousIndex   = GetContinuousIndexByDistance(metersFromStart);
      return GetPositionAt(continuousIndex, xyOffset);
    }
    public Vector3 GetPositionByDistance(float metersFromStart)
    {
      return GetPositionByDistance(metersFromStart, Vector2.zero);
    }

    /// <summary>
    /// Gets the rotation at meters from start of the spline based in Continuous Index.
    /// </summary>
    /// <returns>The rotation by distance.</returns>
    /// <param name="metersFromStart">Meters from start.</param>
    public Quaternion GetRotationByDistance(float metersFromStart)
    {
      if(!IsValidSpline())
      {
        return Quaternion.identity;
      }

      float continuousIndex   = GetContinuousIndexByDistance(metersFromStart);
      return GetRotationAt(continuousIndex);
    }


    /// <summary>
    /// Gets the position and rotation at meters from start of the spline based in Continuous Index.
    /// </summary>
    /// <returns>The position and rotation by distance.</returns>
    /// <param name="metersFromStart">Meters from start.</param>
    /// <param name="xyOffset">Offsets the position by right and up vector.</param>
    public DVirtualTransform GetPosAndRotByDistance(float metersFromStart, Vector2 xyOffset)
    {
      if(!IsValidSpline())
      {
        return new DVirtualTransform();
      }

      float continuousIndex   = GetContinuousIndexByDistance(metersFromStart);
      return GetPosAndRotAt(continuousIndex, xyOffset);
    }

    /// <summary>
    /// Gets the position and rotation at meters from start of the spline based in Continuous Index.
    /// </summary>
    /// <returns>The position and rotation by distance.</returns>
    /// <param name="metersFromStart">Meters from start.</param>
    public DVirtualTransform GetPosAndRotByDistance(float metersFromStart)
    {
      return GetPosAndRotByDistance(metersFromStart, Vector2.zero);
    }

    public float GetCurveAngleOverSurfaceByDistance(float metersFromStart, float distanceRange, Vector2 xyNormal)
    {
      if(!IsValidSpline())
      {
        return 0.0f;
      }

      float contIndex = GetContinuousIndexByDistance(metersFromStart);
      return GetCurveAngleOverSurfaceAt(contIndex, distanceRange, xyNormal);
    }
    public float GetCurveAngleByDistance(float metersFromStart, float distanceRange)
    {
      return GetCurveAngleOverSurfaceByDistance(metersFromStart, distanceRange, Vector2.zero);
    }


    /// <summary>
    /// Gets the continuous index of the spline based in meters from the start.
    /// </summary>
    /// <returns>The continuous index of the spline based in meters from the start.</returns>
    /// <param name="metersFromStart">Meters from start.</param>
    public float GetContinuousIndexByDistance(float metersFromStart)
    {
      if(!IsValidSpline())
      {
        return 0.0f;
      }

      float continuousIndex = 0;

      // Distances at or beyond the ends map to the end indices, which also keeps the lookup below
      // from reading past the table.
      if(metersFromStart >= metersLenght)
      {
        continuousIndex = (m_nodesCount - 1);
      }
      else if(metersFromStart <= 0.0f)
      {
        continuousIndex = 0.0f;
      }
      else
      {
        // Bisection finds the entry at or below the distance, and between entries the continuous
        // index is interpolated linearly in meters. With entries at index 1.3 (12 m) and 1.4 (14
        // m), 13 m gives a fraction of 0.5 and index 1.35.
        int lowerDistanceIx     = NearestMinorDistanceIndex(metersFromStart);
        DSplineDistance lowerDistance = m_distances[lowerDistanceIx];

        if(lowerDistance.fromStartMeters == metersFromStart)
        {
          continuousIndex = lowerDistance.continuousIndex;
        }
        else
        {
          DSplineDistance upperDistance = m_distances[lowerDistanceIx + 1];

          float f = Mathf.InverseLerp(lowerDistance.fromStartMeters, upperDistance.fromStartMeters, metersFromStart);
          continuousIndex = Mathf.Lerp(lowerDistance.continuousIndex, upperDistance.continuousIndex, f);
        }
      }
      return continuousIndex;
    }
    public float GetDistance(float continuousIndex)
    {
      if(!IsValidSpline())
      {
        return 0.0f;
      }

      if(continuousIndex <= 0.0f)
      {
        return 0.0f;
      }

      // The end is returned directly; scaling it would select the last entry, which has no
      // following neighbour to interpolate with.
      if(continuousIndex >= (m_nodesCount - 1))
      {
        return metersLenght;
      }

      // Inverse of GetContinuousIndexByDistance: the index scaled by the resolution picks a table
      // entry, then meters are interpolated between that entry and the next. With resolution 10,
      // index 1.35 gives entry 13, a fraction of about 0.5 between indices 1.3 and 1.4, and the
      // midpoint of their meters.
      continuousIndex     = Mathf.Clamp(continuousIndex, 0.0f, (m_nodesCount - 1));
      float cixToDisFactor  = (m_distances.Count - 1) / (m_nodesCount - 1);
      float distanceCix   = continuousIndex * cixToDisFactor;
      int lowerDistanceIx   = (int)distanceCix;
      DSplineDistance lowerDistance = m_distances[lowerDistanceIx];
      DSplineDistance upperDistance = m_distances[lowerDistanceIx + 1];
      float f = Mathf.InverseLerp(lowerDistance.continuousIndex, upperDistance.continuousIndex, continuousIndex);

      return Mathf.Lerp(lowerDistance.fromStartMeters, upperDistance.fromStartMeters, f);
    }
    #endregion //QUERY METHODS

    #region OVERSPLINE INDEX CALCULATION
    public float GetPositionIndexOverSpline(Transform target, int nearestIndex)
    {
      if(!IsValidSpline())
      {
        return 0.0f;
      }
      // Projects a target onto the spline near a known node using only table samples, and returns
      // a continuous index. nearestIndex should be the node closest to the target.
      nearestIndex             = Mathf.Clamp(nearestIndex, 0, (m_nodesCount - 1));
      Vector3 targetPos      = target.position;
      Vector3 toTarget         = targetPos - m_nodes[nearestIndex].position;
      Vector3 nearestTangent   = m_nodes[nearestIndex].forward;

      int preliminarIx;
      // A target more than 90 degrees from the node's forward axis lies behind it, so the search
      // uses the segment ending at that node; otherwise it uses the segment starting there. The
      // clamp keeps a real segment at either end.
      bool isBehindNearest = Vector3.Angle(toTarget, m_nodes[nearestIndex].forward) > 90;
      if(isBehindNearest)
      {
        preliminarIx = nearestIndex - 1;
      }
      else
      {
        preliminarIx = nearestIndex;
      }
      preliminarIx = Mathf.Clamp(preliminarIx, 0, (m_nodesCount - 2));
      // Table entries lowerDistance through upperDistance cover that segment including both end
      // nodes; for segment 2 at resolution 10 these are entries 20 to 30.
      int lowerDistance = preliminarIx * m_distanceResol;
      int upperDistance = lowerDistance + m_distanceResol;

      //Search the nearest distance segment
      int nearestDistanceIx   = 0;
      float sqMagnitude       = Mathf.Infinity;
      for(int n = lowerDistance; n <= upperDistance; n++)
      {
        float tmpSqMagnitude = (m_distances[n].worldPos - targetPos).sqrMagnitude;
        if(tmpSqMagnitude < sqMagnitude)
        {
          sqMagnitude = tmpSqMagnitude;
          nearestDistanceIx = n;
        }
      }
      //Search where is the target relative to the distance segment
      int otherDistanceIdx = nearestDistanceIx;
      sqMagnitude = Mathf.Infinity;
      // The second sample is the neighbour on the target's side. At a segment edge only one
      // neighbour lies inside the range, and it is taken directly.
      bool lowerThanNearest = (nearestDistanceIx - 1) >= lowerDistance;
      bool upperThanNearest = (nearestDistanceIx + 1) <= upperDistance;
      if(lowerThanNearest && !upperThanNearest)
      {
        otherDistanceIdx = nearestDistanceIx - 1;
      }
      else if(!lowerThanNearest && upperThanNearest)
      {
        otherDistanceIdx = nearestDistanceIx + 1;
      }
      else //(lowerThanNearest && upperThanNearest)
      {
        Vector3 lowerPos            = m_distances[nearestDistanceIx - 1].worldPos;
        Vector3 upperPos            = m_distances[nearestDistanceIx + 1].worldPos;

        Vector3 globalDir           = upperPos - lowerPos;
        Vector3 distAtNearestProj   = Vector3.Project(m_distances[nearestDistanceIx].worldPos - lowerPos, globalDir.normalized);
        Vector3 targetProj          = Vector3.Project(targetPos - lowerPos, globalDir.normalized);
        // The nearest sample and the target are both projected onto the line through the two
        // neighbours. If the target's projection lies further along that line than the nearest
        // sample's, the upper neighbour is chosen.
        bool isUpperFix           = Vector3.Angle(targetProj - distAtNearestProj, distAtNearestProj) <= 90;

        if(isUpperFix)
        {
          otherDistanceIdx = nearestDistanceIx + 1;
        }
        else
        {
          otherDistanceIdx = nearestDistanceIx - 1;
        }
      }

      //Another sorting for space refinement
      int lowerDistanceIx = otherDistanceIdx;
      int upperDistanceIx = nearestDistanceIx;
      if(lowerDistanceIx > upperDistanceIx)
      {
        lowerDistanceIx = nearestDistanceIx;
        upperDistanceIx = otherDistanceIdx;
      }

      Vector3 lowerDistToUpper = m_distances[upperDistanceIx].worldPos - m_distances[lowerDistanceIx].worldPos;
      // The target is projected onto the chord between the two samples, giving a fraction in [0,
      // 1] that is added to the lower table index; dividing by the resolution then turns the table
      // index into a continuous index. Entries 13 and 14 with fraction 0.4 at resolution 10 give
      // 1.34. Coincident samples skip the projection.
      float continuousIndex = lowerDistanceIx;
      if(lowerDistToUpper.sqrMagnitude > 0)
      {
        continuousIndex += Mathf.Clamp01(Vector3.Dot(targetPos - m_distances[lowerDistanceIx].worldPos, lowerDistToUpper.normalized) / lowerDistToUpper.magnitude);
      }
      continuousIndex /= m_distanceResol;

      return continuousIndex;
    }

    public float GetPositionIndexOverSpline2(Transform target, int nearestIndex, int iterations = 5)
    {
      if(!IsValidSpline())
      {
        return 0;
      }

      // Samples the curve directly instead of the table. It picks a segment as
      // GetPositionIndexOverSpline does, scans it in steps of 0.1, narrows a bracket around the
      // best sample and projects the target onto the final small chord.
      nearestIndex           = Mathf.Clamp(nearestIndex, 0 , m_nodesCount - 1);
      Vector3 targetPos    = target.position;
      Vector3 toTarget     = targetPos - m_nodes[nearestIndex].position;

      int index            = nearestIndex;
      bool isBehindNearest = Vector3.Angle(toTarget, m_nodes[nearestIndex].forward) > 90;
      if(isBehindNearest)
      {
        index = nearestIndex - 1;
      }
      index      = Mathf.Clamp(index, 0, m_nodesCount - 2);

      float downBoundCix = index;
      float upBoundCix = index + 1;

      float increment   = 0.1f;

      float nearestCix = 0;
      float nearestSqDist = Mathf.Infinity;
      // Coarse scan. The float step accumulates, so the last sample lands near upBoundCix but not
      // always exactly on it.
      for(float i = downBoundCix; i <= upBoundCix; i += increment)
      {
        Vector3 nodePos = GetPositionAt(i);
        float sqDistToNext = (nodePos - targetPos).sqrMagnitude;
        if(sqDistToNext < nearestSqDist)
        {
          nearestSqDist = sqDistToNext;
          nearestCix = i;
        }
      }


      // Brackets the best sample by one step on each side, clamped so both ends stay on the spline
      // and the bracket stays non-empty; a best sample at 0 gives [0, 0.1].
      float downCix = Mathf.Clamp(nearestCix - increment, 0, m_nodesCount - 1 - increment);
      float upCix = Mathf.Clamp(nearestCix + increment, increment, m_nodesCount - 1);
      float nextNearestDownCix = downCix;
      float nextNearestUpCix = upCix;
      // Each iteration halves the bracket, so 5 iterations shrink a full 0.2 bracket to 0.00625 in
      // continuous index.
      FindSmallIntervalIter(
        targetPos, 
        iterations, 
        downCix, 
        upCix, 
        out nextNearestDownCix, 
        out nextNearestUpCix
      );

      Vector3 downToUp = GetPositionAt(nextNearestUpCix) - GetPositionAt(nextNearestDownCix);
      float result = nextNearestDownCix;

      // Final projection onto the chord of the bracket, clamped to it; a bracket whose ends
      // coincide in space returns its lower end.
      if(downToUp.sqrMagnitude > 0)
      {
        result = Mathf.Lerp(nextNearestDownCix, nextNearestUpCix, Mathf.Clamp01(Vector3.Dot(targetPos - GetPositionAt(nextNearestDownCix), downToUp.normalized) / downToUp.magnitude));
      }

      return result;
    }

    /// <summary>
    /// Repeats FindNearestInterval and feeds each result back in; with zero iterations the input
    /// bracket is returned unchanged.
    /// </summary>
    private void FindSmallIntervalIter(
      Vector3 targetPos,
      int iterations, 
      float downCix, float upCix, 
      out float smallDownCix, out float smallUpCix
    )
    {
      smallDownCix = downCix;
      smallUpCix = upCix;
      float newDown = downCix;
      float newUp = upCix;
      for(int i = 0; i < iterations; i++)
      {
        FindNearestInterval(targetPos, newDown, newUp, out smallDownCix, out smallUpCix);
        newDown = smallDownCix;
        newUp = smallUpCix;
      }
    }

    private void FindNearestInterval(Vector3 targetPos, float downCix, float upCix, out float nearestDownCix, out float nearestUpCix)
    {
      if(downCix > upCix)
      {
        float tmp = downCix;
        downCix = upCix;
        downCix = tmp;
      }

      // Keeps the half of the bracket on the target's side of the midpoint: the lower half if the
      // target is behind the midpoint's forward axis, otherwise the upper half. The result is only
      // as close as the interpolated forward axis is to the curve's direction there.
      float middleCix = Mathf.Lerp(downCix, upCix, 0.5f);
      DVirtualTransform positionBetweenCix = GetPosAndRotAt(middleCix);

      Vector3 toTarget = targetPos - positionBetweenCix.position;

      if(Vector3.Angle(toTarget, positionBetweenCix.forward) > 90)
      {
        nearestDownCix = downCix;
        nearestUpCix = middleCix;
      }
      else
      {
        nearestDownCix = middleCix;
        nearestUpCix = upCix;
      }
    }

    public DPointOverSpline3D GetPositionOverSpline(Transform target, int nearestIndex, int searchIterations = 5)
    {
      // Starts out invalid so every early return reports failure through isValid.
      DPointOverSpline3D info = new DPointOverSpline3D();
      info.isValid = false;

      if(!IsValidSpline())
      {
        return info;
      }

      float continuousIndex   = GetPositionIndexOverSpline2(target, nearestIndex, searchIterations);
      DVirtualTransform positionNRotationAt = GetPosAndRotAt(continuousIndex);
      info.continuousIndex      = continuousIndex;
      // pathPercent is a fraction of node indices, not of length; metersFromStart comes from the
      // table.
      info.pathPercent          = info.continuousIndex / (m_nodesCount - 1);
      info.metersFromStart      = GetDistance(info.continuousIndex);
      info.position           = positionNRotationAt.position;
      info.rotation           = positionNRotationAt.rotation;
      info.nodeLower            = (int)continuousIndex;
      info.nodeUpper            = (int)continuousIndex + 1;
      // Removing the forward component leaves the target's displacement in the plane across the
      // spline at that point, which is its sideways and vertical offset from the path.
      info.offset             = Vector3.ProjectOnPlane((target.position - positionNRotationAt.position), positionNRotationAt.forward);
      info.isValid = true;

      return info;
    }

    public DPointOverSpline3D GetPositionOverSpline(Transform target)
    {
      DPointOverSpline3D info = new DPointOverSpline3D();
      info.isValid = false;

      if(!IsValidSpline())
      {
        return info;
      }

      Vector3 targetPosition = target.position;
      // Linear scan for the node closest to the target by squared distance; on ties the first node
      // wins. That node seeds the refined search.
      int nearestIx = 0;
      float tmpSqMagn = Mathf.Infinity;
      for(int n = 0; n < m_nodesCount; n++)
      {
        float sqMagn = (m_nodes[n].position - targetPosition).sqrMagnitude;
        if(sqMagn < tmpSqMagn)
        {
          tmpSqMagn = sqMagn;
          nearestIx = n;
        }
      }

      return GetPositionOverSpline(target, nearestIx);
    }

    #endregion //OVERSPLINE INDEX CALCULATION

    #region GIZMOS
    /// <summary>
    /// Draws the gizmo.
    /// </summary>
    /// <param name="resolution">Resolution [1 - 200].</param>
    public void DrawGizmo(int resolution = 20, float nodeSize = 0)
    {
      // Draws only the curve unless nodeSize is positive.
      DrawGizmo(Vector2.zero, resolution, nodeSize, false, false);
    }

    public void DrawGizmo(Vector2 xyOffset, int resolution = 10, float nodeSize = 0, bool drawOffset = false, bool drawDotLine = false)
    {
      if(!IsValidSpline())
      {
        return;
      }

      // Each segment is drawn by DBezier between consecutive nodes at the given resolution.
      for(int n = 1; n < m_nodesCount; n++)
      {
        DBezier.GizmosBezierOffset(
          m_nodes[n - 1],
          m_nodes[n],
          xyOffset,
          curveSmooth,
          resolution
        );
      }

      if((nodeSize > 0.0f) || drawOffset)
      {
        // Node markers use the current Gizmos colour at 75% alpha. Colour and matrix are saved and
        // restored, so the caller's gizmo state is unchanged afterwards.
        Color tmpColor = Gizmos.color;
        Gizmos.color = tmpColor * new Color(1.0f, 1.0f, 1.0f, 0.75f);

        if(drawOffset)
        {
          for(int n = 0; n < m_nodesCount; n++)
          {
            Gizmos.DrawLine(m_nodes[n].position, m_nodes[n].position + (m_nodes[n].right * xyOffset.x) + (m_nodes[n].up * xyOffset.y));
          }
        }

        if(nodeSize > 0.0f)
        {
          Matrix4x4 tmpMatrix = Gizmos.matrix;

          for(int n = 0; n < m_nodes.Count; n++)
          {
            // A unit cube under a TRS matrix draws a cube of side nodeSize aligned with the node's
            // rotation.
            Gizmos.matrix = Matrix4x4.TRS(m_nodes[n].position, m_nodes[n].rotation, Vector3.one * nodeSize);
            Gizmos.DrawCube(Vector3.zero, Vector3.one);
          }

          Gizmos.matrix = tmpMatrix;
        }
        Gizmos.color = tmpColor;
      }
    }

    public void DrawGizmoRotOffset(Vector2 xyOffset, int resolution = 10, float nodeSize = 0, bool drawOffset = false)
    {
      if(!IsValidSpline())
      {
        return;
      }

      for(int n = 1; n < m_nodesCount; n++)
      {
        // This is the only difference from DrawGizmo: segments are drawn through
        // DBezier.GizmosBezierOffsetRot.
        DBezier.GizmosBezierOffsetRot(
          m_nodes[n - 1],
          m_nodes[n],
          xyOffset,
          curveSmooth,
          resolution
        );
      }

      if((nodeSize > 0.0f) || drawOffset)
      {
        Color tmpColor = Gizmos.color;
        Gizmos.color = tmpColor * new Color(1.0f, 1.0f, 1.0f, 0.75f);

        if(drawOffset)
        {
          for(int n = 0; n < m_nodesCount; n++)
          {
            Gizmos.DrawLine(m_nodes[n].position, m_nodes[n].position + (m_nodes[n].right * xyOffset.x) + (m_nodes[n].up * xyOffset.y));
          }
        }

        if(nodeSize > 0.0f)
        {
          Matrix4x4 tmpMatrix = Gizmos.matrix;

          for(int n = 0; n < m_nodesCount; n++)
          {
            Gizmos.matrix = Matrix4x4.TRS(m_nodes[n].position, m_nodes[n].rotation, Vector3.one * nodeSize);
            Gizmos.DrawCube(Vector3.zero, Vector3.one);
          }

          Gizmos.matrix = tmpMatrix;
        }
        Gizmos.color = tmpColor;
      }
    }

    public void DrawGizmoOffsetLine(Vector2 xyOffset)
    {
      if(!IsValidSpline())
      {
        return;
      }

      // For each node, draws a line from the node to its offset point along the node's right and
      // up axes.
      for(int n = 0; n < m_nodesCount; n++)
      {
        Gizmos.DrawLine(
          m_nodes[n].position,
          m_nodes[n].position + (m_nodes[n].right * xyOffset.x) + (m_nodes[n].up * xyOffset.y)
        );
      }
    }

    public void DrawEditorGizmo(int resolution = 20, float nodeSize = 0, bool showDistances = true)
    {
      DrawEditorGizmo(Vector2.zero, resolution, nodeSize, false, showDistances);
    }

    public void DrawEditorGizmo(Vector2 xyOffset, int resolution = 20, float nodeSize = 0, bool drawOffset = false, bool showDistances = true)
    {
      DrawGizmo(xyOffset, resolution, nodeSize, drawOffset, false);
    }
    public void DrawEditorGizmoAt(float index, Vector2 xyOffset, float gizmoSize = 0, bool showInfo = true)
    {
      if(!IsValidSpline())
      {
        return;
      }

      // Marks one continuous index with the on-curve pose gizmo and a wire sphere at it; when
      // gizmoSize is positive it also draws a line to the offset point and an oriented cube.
      Vector3 paintPos = GetPositionAt(index, xyOffset);
      DVirtualTransform posAndRot = GetPosAndRotAt(index);
      Vector3 nodePos = posAndRot.position;
      Quaternion nodeRot = posAndRot.rotation;
      DVirtualTransform nodeTrans = new DVirtualTransform(nodePos, nodeRot);


      // Sphere radius is 5% of gizmoSize with a floor just under 0.2, so gizmoSize 10 gives 0.5
      // and gizmoSize 2 gives the floor. The pose gizmo's size grows with the squared offset
      // length and is at least 1.
      float tmpGizmoSize = Mathf.Max(gizmoSize * 0.05f, 0.19999999f);
      float sphereSize = Mathf.Max(xyOffset.sqrMagnitude, 1.0f);
      nodeTrans.DrawGizmo(sphereSize, 0.7f);
      Gizmos.DrawWireSphere(nodePos, tmpGizmoSize);

      if(gizmoSize > 0)
      {
        Gizmos.DrawLine(nodePos, paintPos);

        float cubeSize = gizmoSize * 0.2f;
        Matrix4x4 tmpMatrix = Gizmos.matrix;
        Gizmos.matrix = Matrix4x4.TRS(posAndRot.position, posAndRot.rotation, Vector3.one * cubeSize);
        Gizmos.DrawCube(Vector3.zero, Vector3.one);

        Gizmos.matrix = tmpMatrix;
      }
    }
    #endregion //GIZMOS
  }
}
