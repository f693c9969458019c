/*
 * Straight splines along z are built from node positions and wrapped in a road model, a lane or a
 * node, and their positions, widths and offsets are read back against hand-worked values. Road
 * fields with no public setter are written by name through SetField before anything is read.
 */
using System.Collections.Generic;
using BWRoadPath3;
using LorbeNix;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RoadPathTests : EngineTest
    {
        /// <summary>
        /// Every node sits at x 0, y 0 with identity rotation, so each spline is a straight line
        /// along +z and distance along it equals the z difference.
        /// </summary>
        static DSpline3D StraightSpline(params float[] zs)
        {
            DVirtualTransform[] nodes = new DVirtualTransform[zs.Length];
            for (int i = 0; i < zs.Length; i++)
            {
                nodes[i] = new DVirtualTransform(new Vector3(0, 0, zs[i]), Quaternion.identity);
            }
            return new DSpline3D(nodes, 2f / 3f);
        }

        /// <summary>
        /// Compares by the length of the difference vector, so the tolerance bounds the whole 3D
        /// error, not each component on its own.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
        {
            Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
        }

        [Fact]
        public void RoadMadeFromPointsGivesPositionsAndWidthsAlongIt()
        {
            RoadPath_model road = new GameObject("Road").AddComponent<RoadPath_model>();
            road.baseWidth = 10;
            // Nodes at 0, 10 and 30 give segments of 10 m and 20 m, 30 m in all, with node 1 at 10
            // m.
            SetField(road, "m_mainPath", StraightSpline(0, 10, 30));
            // One scale per node; with baseWidth 10 the node widths come out as 10, 20 and 10.
            SetField(road, "m_widthScale", new List<float> { 1f, 2f, 1f });

            Assert.True(road.isValidRoadPath);
            Assert.Equal(30f, road.mainPath.metersLenght, 2);
            Near(new Vector3(0, 0, 5), road.mainPath.GetPositionByDistance(5));
            Near(new Vector3(0, 0, 20), road.mainPath.GetPositionByDistance(20));
            // Half way through the first segment the scale is between 1 and 2; at the second
            // node it is 2; past the last node it stays at the last scale.
            Assert.Equal(15f, road.GetWidthAtDistance(5), 1);
            Assert.Equal(20f, road.GetWidthAtDistance(10), 1);
            // GetWidthAt takes a node parameter, not meters: 1.75 is three quarters into the
            // second segment, so the scale is 2 + 0.75 × (1 − 2) = 1.25 and the width 12.5.
            Assert.Equal(12.5f, road.GetWidthAt(1.75f), 3);
            Assert.Equal(10f, road.GetWidthAt(2f), 3);
        }

        [Fact]
        public void LaneIsShiftedToTheRightAndClampedToTheRoadEdge()
        {
            DSpline3D main = StraightSpline(0, 10, 20);

            RoadSubPath_smodel lane = new RoadSubPath_smodel(main, new[] { 0.5f, 0.5f, 0.8f }, 0.5f, "Right", 10);

            // A node offset of 0.5 of width 10 puts the lane 5 m along +x, which is the right-hand
            // side of a path facing +z.
            Near(new Vector3(5, 0, 0), lane.spline.GetPositionAt(0));
            Near(new Vector3(5, 0, 20), lane.spline.GetPositionAt(2));
            Assert.Equal(1.3f, lane.GetSubPathOffsetAmount(7), 3);
        }

        [Fact]
        public void TooFewNodesLeaveAnInvalidSpline()
        {
            Assert.False(StraightSpline(0).isValid);
        }

        [Fact]
        public void TargetBesideTheRoadIsFoundOverIt()
        {
            DSpline3D main = StraightSpline(0, 10, 20, 30);
            Transform car = new GameObject("Car").transform;
            car.position = new Vector3(1.5f, 0.5f, 17f);

            DPointOverSpline3D point = main.GetPositionOverSpline(car);

            Assert.True(point.isValid);
            Assert.Equal(17f, point.metersFromStart, 1);
            // z 17 lies between node 1 at 10 m and node 2 at 20 m.
            Assert.Equal(1, point.nodeLower);
            Near(new Vector3(1.5f, 0.5f, 0), point.localOffset, 0.05f);
        }

        [Fact]
        public void NodeWidthIsItsScaleOfTheParentRoadsBaseWidth()
        {
            RoadPath_model road = new GameObject("Road").AddComponent<RoadPath_model>();
            road.baseWidth = 10;
            RoadNode_model node = new GameObject("Node").AddComponent<RoadNode_model>();
            SetField(node, "m_widthScale", 1.5f);
            node.transform.SetParent(road.transform);

            Assert.Same(road, node.parentPath);
            // 1.5 × the parent road's baseWidth of 10 gives 15.
            Assert.Equal(15f, node.width, 3);
        }
    }
}
