/*
 * Each test builds loft layers, lofts or shapes on new GameObjects, runs one tool operation and
 * reads component state back. Lofts hold their layers in an array, and segment entries are checked
 * against that array's order. Unity's Object.Destroy only takes effect later in the frame, so
 * tests that expect removal call EngineHost.Step first and then compare with == null, which Unity
 * overloads to be true for destroyed objects.
 */
using System.Collections.Generic;
using BWMegaShape;
using BWRoadPath3.BWEditor;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The road and loft tools over the MegaShapes stand-in: the loft finder, the loft segments kept
    /// in step with a loft's layers, a shape's knots set, and the optimisers that strip shapes and
    /// lofts when the scene starts.
    /// </summary>
    public class RoadToolTests : EngineTest
    {
        /// <summary>
        /// Several layers may share one GameObject, as these tests do; a loft refers to them as
        /// components.
        /// </summary>
        static MegaLoftLayerBase Layer(GameObject go, string name, bool locked)
        {
            MegaLoftLayerBase layer = go.AddComponent<MegaLoftLayerBase>();
            layer.LayerName = name;
            layer.Lock = locked;
            return layer;
        }

        /// <summary>
        /// Layers are kept in the given order, which SetLoft uses as the index of each segment.
        /// </summary>
        static MegaShapeLoft Loft(string name, params MegaLoftLayerBase[] layers)
        {
            MegaShapeLoft loft = new GameObject(name).AddComponent<MegaShapeLoft>();
            loft.Layers = layers;
            return loft;
        }

        static MegaKnot Knot(Vector3 p, Vector3 inHandle, Vector3 outHandle)
        {
            return new MegaKnot { p = p, invec = inHandle, outvec = outHandle };
        }

        [Fact]
        public void LoftFinderListsEveryLoftAndColoursItByItsState()
        {
            GameObject layers = new GameObject("Layers");
            // One locked and one unlocked layer, so both lock flags of its info are set.
            MegaShapeLoft mixed = Loft("Mixed", Layer(layers, "Road", true), Layer(layers, "Kerb", false));
            MegaShapeLoft off = Loft("Off", Layer(layers, "Fence", false));
            off.enabled = false;
            MegaShapeLoft baked = Loft("Baked", Layer(layers, "Grass", false));
            // Still enabled but not realtime, and given the MeshCollider below, so it maps to the
            // no-realtime colour and reports a collider.
            baked.realtime = false;
            baked.gameObject.AddComponent<MeshCollider>();
            BWLoftFinder finder = new GameObject("Finder").AddComponent<BWLoftFinder>();

            // Three lofts are expected; the finder's own object carries none.
            finder.FindAllLofts();

            Assert.Equal(3, finder.m_loftsInfo.Count);
            BWLoftFinder.LoftEditorInfo mixedInfo = finder.m_loftsInfo.Find(i => i.loft == mixed);
            BWLoftFinder.LoftEditorInfo offInfo = finder.m_loftsInfo.Find(i => i.loft == off);
            BWLoftFinder.LoftEditorInfo bakedInfo = finder.m_loftsInfo.Find(i => i.loft == baked);
            Assert.True(mixedInfo.isSomeLayerLocked && mixedInfo.isSomeLayerUnlocked);
            Assert.True(bakedInfo.haveCollider);
            Assert.False(mixedInfo.haveCollider);
            Assert.Equal(finder.m_colorEnableRealtimeButSomeLocked, finder.GetColorForLoft(mixedInfo));
            Assert.Equal(finder.m_colorAllDisable, finder.GetColorForLoft(offInfo));
            Assert.Equal(finder.m_colorEnableButNoRealtime, finder.GetColorForLoft(bakedInfo));

            // Locking the last open layer of the mixed loft is seen on the next refresh.
            mixed.Layers[1].Lock = true;
            // With every layer of the mixed loft now locked, the refreshed info maps to the
            // all-locked colour instead of the some-locked one.
            mixedInfo.UpdateLoftInfo();
            Assert.Equal(finder.m_colorEnableRealtimeButAllLocked, finder.GetColorForLoft(mixedInfo));
        }

        [Fact]
        public void SetLoftKeepsOneSegmentPerLayerByIndex()
        {
            GameObject go = new GameObject("Layers");
            MegaLoftLayerBase road = Layer(go, "Road", false);
            MegaLoftLayerBase kerb = Layer(go, "Kerb", false);
            MegaLoftLayerBase fence = Layer(go, "Fence", false);
            BWLoftSegmentAdv seg = new BWLoftSegmentAdv();

            // One segment per layer, in layer order, each named after its layer.
            seg.SetLoft(Loft("Three", road, kerb, fence));
            Assert.Equal(new[] { "Road", "Kerb", "Fence" }, seg.layerSegs.ConvertAll(s => s.layerName));
            // A span set here is checked again after the loft is swapped.
            seg.layerSegs[0].startMeters = 12f;

            // A loft with fewer layers repoints the first entries, keeping their spans, and drops the rest.
            MegaLoftLayerBase grass = Layer(go, "Grass", false);
            // Entries are matched by index, not by name: the Road entry becomes the Grass entry.
            seg.SetLoft(Loft("One", grass));

            Assert.Single(seg.layerSegs);
            Assert.Same(grass, seg.layerSegs[0].layer);
            Assert.Equal(12f, seg.layerSegs[0].startMeters);
        }

        [Fact]
        public void RefreshDropsRemovedLayersAndAddsNewOnesKeepingEachLayersSpan()
        {
            GameObject go = new GameObject("Layers");
            MegaLoftLayerBase road = Layer(go, "Road", false);
            MegaLoftLayerBase kerb = Layer(go, "Kerb", false);
            MegaShapeLoft loft = Loft("Loft", road, kerb);
            BWLoftSegmentAdv seg = new BWLoftSegmentAdv();
            seg.SetLoft(loft);
            seg.layerSegs[1].startMeters = 40f;

            // The road layer is removed and a fence layer put first.
            Object.Destroy(road);
            // Lets the deferred Destroy finish so the road layer reads as destroyed.
            EngineHost.Step();
            MegaLoftLayerBase fence = Layer(go, "Fence", false);
            loft.Layers = new[] { fence, kerb };
            // Runs after the layer array has changed; SetLoft is not called again.
            seg.RefreshLayerSegments();

            Assert.Equal(2, seg.layerSegs.Count);
            BWLoftLayerSegment kerbSeg = seg.layerSegs.Find(s => s.layer == kerb);
            Assert.Equal(40f, kerbSeg.startMeters);
            Assert.Contains(seg.layerSegs, s => s.layer == fence && s.layerName == "Fence");
        }

        [Fact]
        public void SetKnotMovesTheKnotAndRecomputesTheLength()
        {
            MegaShape shape = new GameObject("Shape").AddComponent<MegaShape>();
            MegaSpline spline = new MegaSpline();
            // Handles lie on the line between the knots, so the curve is a straight 10 m segment.
            spline.knots.Add(Knot(Vector3.zero, Vector3.zero, new Vector3(0, 0, 2)));
            spline.knots.Add(Knot(new Vector3(0, 0, 10), new Vector3(0, 0, 8), new Vector3(0, 0, 12)));
            shape.splines.Add(spline);
            // length is read only after CalcLength has run.
            shape.CalcLength();
            Assert.Equal(10f, spline.length, 3);

            // Moves knot 1 of spline 0 to z 30 with collinear handles and twist 15; the length
            // check right after shows it recomputes the length without another CalcLength.
            shape.BWSetKnot(0, 1, new Vector3(0, 0, 30), new Vector3(0, 0, 20), new Vector3(0, 0, 40), 15f);

            MegaKnot knot = shape.splines[0].knots[1];
            Assert.Equal(new Vector3(0, 0, 30), knot.p);
            Assert.Equal(new Vector3(0, 0, 20), knot.invec);
            Assert.Equal(new Vector3(0, 0, 40), knot.outvec);
            Assert.Equal(15f, knot.twist);
            Assert.Equal(30f, spline.length, 3);
        }

        [Fact]
        public void ShapeOptimiserRemovesTheShapeAtStartAndHidesTheObject()
        {
            GameObject go = new GameObject("Shape");
            // Inactive while components are added, so neither Awake nor OnEnable runs until
            // SetActive(true), and the private field is set before they do.
            go.SetActive(false);
            MegaShape shape = go.AddComponent<MegaShape>();
            BWMegaShapeOptim optim = go.AddComponent<BWMegaShapeOptim>();
            SetField(optim, "m_destroyOnStart", true);

            // Activation disables the shape at once, while the object itself stays active.
            go.SetActive(true);
            Assert.False(shape.enabled);
            Assert.True(go.activeSelf);
            // Start runs only in a stepped frame and the Destroy it issues completes later, so two
            // steps are taken.
            EngineHost.Step(2);

            Assert.True(shape == null);
            Assert.False(go.activeSelf);
        }

        [Fact]
        public void LoftOptimiserRemovesTheLoftAndItsLayersOnAwake()
        {
            GameObject go = new GameObject("Loft");
            go.SetActive(false);
            MegaLoftLayerBase road = Layer(go, "Road", false);
            MegaLoftLayerBase kerb = Layer(go, "Kerb", false);
            MegaShapeLoft loft = go.AddComponent<MegaShapeLoft>();
            loft.Layers = new[] { road, kerb };
            // No field is set, unlike the shape optimiser.
            go.AddComponent<BWMegaLoftOptim>();

            // realtime is already off on activation, before any frame is stepped.
            go.SetActive(true);
            Assert.False(loft.realtime);
            // One step is enough here, and unlike the shape optimiser the object stays active.
            EngineHost.Step();

            Assert.True(loft == null);
            Assert.True(road == null);
            Assert.True(kerb == null);
            Assert.True(go.activeSelf);
        }
    }
}
