/*
 * Runs each voxel process on models built by SculptTest, and checks voxel counts, chosen voxels,
 * events, undo steps and outputs written to other filters, textures and renderers. Process<T>
 * follows what a button press would do. It activates the model, builds the process on its own
 * object, lets the caller configure it while still inactive, calls Process once, and runs one
 * frame. Processes that work over several frames get further frames before the asserts. The copy,
 * erosion and generator tests set up their own objects and call the same members directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SculptProcessTests : SculptTest
    {
        /// <summary>A model and a process on its own object, as a button's onClick would start it.</summary>
        T Process<T>(Func<int, int, int, bool> solid, out SparseVoxelOctree svo, Action<T> configure = null, int chunks = 1) where T : SvoProcess
        {
            var editor = Model(solid, chunks: chunks);
            editor.gameObject.SetActive(true);
            svo = editor.Svo;
            T process = Build<T>(typeof(T).Name);
            process.target = editor;
            // Listeners and settings are attached before the process object is activated and
            // before Process runs, so no event is missed.
            configure?.Invoke(process);
            process.gameObject.SetActive(true);
            process.Process();
            EngineHost.RunFrame();
            return process;
        }

        /// <summary>
        /// Inclusive at both ends: Cube(..., 3, 4) is 2^3 = 8 voxels and Cube(..., 2, 5) is 4^3 =
        /// 64.
        /// </summary>
        static bool Cube(int x, int y, int z, int min, int max) =>
            x >= min && x <= max && y >= min && y <= max && z >= min && z <= max;

        [Fact]
        public void FatteningIsOneUndoStepBetweenStartAndDone()
        {
            var events = new List<string>();
            Process<ShrinkOrFattenSvoProcess>((x, y, z) => Cube(x, y, z, 3, 4), out var svo, p =>
            {
                p.radius = 1;
                p.onProcessStart.AddListener(s => events.Add("start " + Count(s)));
                p.onProcessDone.AddListener(s => events.Add("done " + Count(s)));
            });

            // Radius 1 adds one layer on each face of the 2x2x2 cube: 8 + 6*4 = 32. The start
            // event sees the model before the change and the done event sees it after.
            Assert.Equal(new[] { "start 8", "done 32" }, events);
            Undo.Undo();
            // One Undo returns to 8, so the whole process was a single step.
            Assert.Equal(8, Count(svo));
        }

        [Fact]
        public void APathLoopOnTheSurfaceFillsWhatItEnclosesOverTheSurface()
        {
            VoxelsPath path = Build<VoxelsPath>("Path");
            // A square loop on the surface layer z = 8 of a two-chunk 16^3 model whose front half,
            // z < 8, is empty; its corners are at x and y of 4 and 11.
            path.Points = new[] { new vec3i(4, 4, 8), new vec3i(11, 4, 8), new vec3i(11, 11, 8), new vec3i(4, 11, 8) };
            path.gameObject.SetActive(true);
            Process<SetVoxelsInPathLoopSvoProcess>((x, y, z) => z >= 8, out var svo, p =>
            {
                p.path = path;
                p.setSolid = true;
                p.RadiusInVoxels = true;
                p.Radius = 0.5f;
            }, chunks: 2);

            Assert.True(svo.Get(4, 4, 6) && svo.Get(7, 9, 6) && svo.Get(11, 11, 6));
            Assert.False(svo.Get(3, 7, 6) || svo.Get(12, 7, 6) || svo.Get(7, 7, 7));
            // The model starts with 8*16*16 = 2048 voxels, and the loop adds exactly one 8x8 layer
            // of 64 within columns 4..11; the checks above place it at z = 6, with z = 7 left
            // empty.
            Assert.Equal(8 * 16 * 16 + 8 * 8, Count(svo));
        }

        [Fact]
        public void DirectionalFattenFillsGapsAlongALine()
        {
            Process<DirectionalFattenSvoProcess>((x, y, z) => y == 4 && z == 4 && x != 3, out var svo, p => p.radius = 2);

            // A line along x at y = z = 4 with x = 3 missing (7 voxels); radius 2 fills the gap,
            // making 8.
            Assert.True(svo.Get(3, 4, 4));
            Assert.Equal(8, Count(svo));
        }

        [Fact]
        public void DirectionalTestEmptiesWhatIsNotLinear()
        {
            Process<DirectionalTestSvoProcess>((x, y, z) => (y == 1 && z == 1) || Cube(x, y, z, 4, 6), out var svo, p => p.radius = 1.5f);

            // Voxels of the line along x at y = z = 1 are kept, while the centre of the 3x3x3 cube
            // at 4..6 is emptied.
            Assert.True(svo.Get(0, 1, 1) && svo.Get(2, 1, 1));
            Assert.False(svo.Get(5, 5, 5));
        }

        [Fact]
        public void ExpandSpikesLengthensTheTipsOfASpike()
        {
            Process<ExpandSpikesSvoProcess>((x, y, z) => y == 4 && z == 4 && x >= 2 && x <= 4, out var svo, p =>
            {
                p.testRadius = 2;
                p.expandDistance = 2;
            });

            // Three voxels at x = 2..4 grow by 2 at each end, to x = 0..6: 7 in all.
            Assert.True(svo.Get(6, 4, 4) && svo.Get(0, 4, 4));
            Assert.Equal(7, Count(svo));
        }

        [Fact]
        public void ExtractBordersKeepsOnlyTheShell()
        {
            Process<ExtractBordersSvoProcess>((x, y, z) => Cube(x, y, z, 2, 5), out var svo);

            Assert.False(svo.Get(3, 3, 3));
            // The 4^3 cube at 2..5 loses its 2^3 interior at 3..4: 64 - 8 = 56.
            Assert.Equal(64 - 8, Count(svo));
        }

        [Fact]
        public void GradientTestRemovesTheFacesAlongTheDirection()
        {
            Process<GradientTestSvoProcess>((x, y, z) => Cube(x, y, z, 2, 5), out var svo, p => p.radius = 1.5f);

            // Voxels on the y = 2 and y = 5 faces are removed, while those on the x = 2 and z = 2
            // faces stay.
            Assert.False(svo.Get(3, 5, 3) || svo.Get(3, 2, 4));
            Assert.True(svo.Get(2, 3, 3) && svo.Get(3, 3, 2));
        }

        [Fact]
        public void ExtractHollowsMarksThePitsInAnotherModelChunkByChunk()
        {
            SvoFilter hollows = Build<SvoFilter>("Hollows");
            hollows.gameObject.SetActive(true);
            int done = 0;
            // Two chunks, solid from z = 8 back, with a one-voxel pit at (8,8,8) in the surface
            // layer.
            Process<ExtractHollowsSvoProcess>((x, y, z) => z >= 8 && !(x == 8 && y == 8 && z == 8), out var svo, p =>
            {
                p.resultTarget = hollows;
                p.testRadius = 1.5f;
                p.onProcessDone.AddListener(s => done++);
            }, chunks: 2);
            Assert.Equal(0, done);
            // Process and its frame do not finish the work; after seven more frames the done event
            // has fired exactly once.
            EngineHost.RunFrames(7);

            Assert.Equal(1, done);
            // The result filter holds only the pit cell, and the source model is left with the pit
            // empty.
            Assert.Equal(new[] { new vec3i(8, 8, 8) }, hollows.SvoCopy.GetSolidVoxels().ToArray());
            Assert.False(svo.Get(8, 8, 8));
        }

        [Theory]
        [InlineData(typeof(DuplicateSvoProcess))]
        [InlineData(typeof(CombinerSvoProcess))]
        public void CopyingProcessesCopyTheModelIntoAnotherOne(Type type)
        {
            SvoFilter copy = Build<SvoFilter>("Copy");
            copy.gameObject.SetActive(true);
            var editor = Model((x, y, z) => x == y);
            editor.gameObject.SetActive(true);
            // The process lives on the destination's own object.
            var process = (SvoProcess)copy.gameObject.AddComponent(type);
            process.target = editor;
            // resultTarget is looked up by name, so one test body serves both process types.
            type.GetField("resultTarget").SetValue(process, copy);
            process.Process();

            Assert.Equal(editor.Svo.GetSolidVoxels().ToArray(), copy.SvoCopy.GetSolidVoxels().ToArray());
            // x == y for every z gives 8*8 = 64 voxels.
            Assert.Equal(64, Count(copy.SvoCopy));
        }

        [Theory]
        [InlineData(CombinerSvoProcess.Mode.Union, 47)]
        [InlineData(CombinerSvoProcess.Mode.Intersection, 8)]
        [InlineData(CombinerSvoProcess.Mode.SourceMinusResult, 20)]
        [InlineData(CombinerSvoProcess.Mode.ResultMinusSource, 19)]
        public void TheCombinerJoinsTheModelWithTheSecondOneByItsMode(CombinerSvoProcess.Mode mode, int count)
        {
            SvoFilter second = Build<SvoFilter>("Second");
            second.SharedSvo = Voxels((x, y, z) => x <= 2 && y >= 5 && z <= 2);
            SvoFilter result = Build<SvoFilter>("Result");
            second.gameObject.SetActive(true);
            result.gameObject.SetActive(true);
            Process<CombinerSvoProcess>((x, y, z) => x < 2 && y < 7 && z < 2, out var svo, p =>
            {
                p.secondTarget = second;
                p.resultTarget = result;
                p.mode = mode;
            });

            Assert.Equal(28, Count(svo));
            // The model (x<2, y<7, z<2) has 2*7*2 = 28 voxels and the second (x<=2, y>=5, z<=2)
            // has 3*3*3 = 27. They share x 0..1, y 5..6, z 0..1: 8 voxels. So Union = 28 + 27 - 8
            // = 47, Intersection = 8, SourceMinusResult = 28 - 8 = 20 and ResultMinusSource = 27 -
            // 8 = 19, while the model itself stays at 28.
            Assert.Equal(count, Count(result.SvoCopy));
        }

        [Fact]
        public void TheHeatMapShowsTheDensityOfEachColumnOnTheRenderer()
        {
            MeshRenderer renderer = Build<MeshRenderer>("Map");
            renderer.sharedMaterial = new Material(Shader.Find("Standard"));
            renderer.gameObject.SetActive(true);
            // Every column with x < 4 is full, and so is column (4,0); all other columns are
            // empty.
            Process<GenerateHeatMapSvoProcess>((x, y, z) => x < 4 || (x == 4 && y == 0), out _, p => p.resultRenderer = renderer);

            var map = (Texture2D)renderer.material.mainTexture;
            Assert.Equal(new[] { 8, 8 }, new[] { map.width, map.height });
            // The expected pixels read pixel (x,y) as column (x,y) along z: the full column (0,0)
            // shows white and the empty column (7,0) black.
            Assert.Equal(Color.white, map.GetPixel(0, 0));
            Assert.Equal(Color.black, map.GetPixel(7, 0));
            // Pixel (4,0), over the full column (4,0), must not be black.
            Assert.NotEqual(map.GetPixel(7, 0), map.GetPixel(4, 0));
        }

        [Fact]
        public void RemoveIsolatedVoxelsKeepsTheBlocks()
        {
            Process<RemoveIsolatedVoxelsSvoProcess>((x, y, z) => Cube(x, y, z, 4, 6) || (x == 0 && y == 0 && z == 0), out var svo, p =>
            {
                p.radius = 1.5f;
                p.minimum = 0.2f;
            });

            // The lone voxel at the origin is removed and the 27-voxel cube at 4..6 is kept whole.
            Assert.False(svo.Get(0, 0, 0));
            Assert.Equal(27, Count(svo));
        }

        [Fact]
        public void BorderBlurSmoothsTheModelOverFramesAsOneUndoStep()
        {
            var progress = new List<float>();
            bool done = false;
            Process<BorderBlurSvoProcess>((x, y, z) => z >= 4 || (x == 4 && y == 4 && z == 3), out var svo, p =>
            {
                p.Radius = 1.5f;
                p.onProgress.AddListener(progress.Add);
                p.onProcessDone.AddListener(s => done = true);
            });
            Assert.False(done);
            // Process and its first frame report progress without finishing; the next frame ends
            // the process.
            EngineHost.RunFrame();

            Assert.True(done);
            // The progress listener receives 0, 0 and 0.5, in that order.
            Assert.Equal(new[] { 0f, 0f, 0.5f }, progress);
            Assert.False(svo.Get(4, 4, 3));
            Assert.True(svo.Get(4, 4, 4));
            // The bump is smoothed away while the surface behind it stays, and one Undo brings the
            // bump back: the work over several frames is one undo step.
            Undo.Undo();
            Assert.True(svo.Get(4, 4, 3));
        }

        [Fact]
        public void GenerateRandomSvoFillsFiveDiagonalCellsAtStart()
        {
            GenerateRandomSVO generator = Build<GenerateRandomSVO>("Generator");
            // Built directly with CreateInstance, with 2 chunks per axis.
            generator.svo = SparseVoxelOctree.CreateInstance(new vec3i(2, 2, 2), 3, 1, Vector3.zero);
            SparseVoxelOctree generated = null;
            generator.onGenerated.AddListener(s => generated = s);
            generator.gameObject.SetActive(true);
            EngineHost.RunFrame();

            // onGenerated passes the very octree the generator was given.
            Assert.Same(generator.svo, generated);
            Assert.True(generated.Get(2, 4, 4, 4) && generated.Get(2, 0, 0, 0));
            // Five filled cells of 8 voxels each: 40 in all.
            Assert.Equal(5 * 8, Count(generated));
        }

        [Fact]
        public void ALeftClickErodesTheSidesOfTheModel()
        {
            ErosionTest erosion = Build<ErosionTest>("Erosion");
            erosion.svo = Voxels((x, y, z) => Cube(x, y, z, 2, 5));
            erosion.gameObject.SetActive(true);

            // Mouse button 0 is held for two frames.
            EngineHost.SetMouseButton(0, true);
            EngineHost.RunFrames(2);
            EngineHost.SetMouseButton(0, false);

            Assert.True(erosion.svo.Get(3, 2, 4) && erosion.svo.Get(4, 5, 3));
            Assert.False(erosion.svo.Get(2, 3, 3) || erosion.svo.Get(3, 3, 5));
            // Voxels on the x and z faces of the 4^3 cube go while both y faces stay, leaving x
            // and z at 3..4 and y at 2..5: 2*4*2 = 16.
            Assert.Equal(16, Count(erosion.svo));
        }

        [Theory]
        [InlineData(typeof(DuplicateSvoProcess))]
        [InlineData(typeof(CombinerSvoProcess))]
        public void CopyingAModelOntoItselfKeepsIt(Type type)
        {
            var editor = Model((x, y, z) => x == y);
            var process = (SvoProcess)editor.gameObject.AddComponent(type);
            process.target = editor;
            type.GetField("resultTarget").SetValue(process, editor.Target);
            // The result is the model's own filter, written to its shared octree; the 64 voxels
            // must survive.
            type.GetField("resultToSharedSvo").SetValue(process, true);
            editor.gameObject.SetActive(true);
            process.Process();

            Assert.Equal(64, Count(editor.Svo));
        }

        [Fact]
        public void TheHeatMapReplacesARenderTextureOnTheMaterial()
        {
            MeshRenderer renderer = Build<MeshRenderer>("Map");
            // The material starts out with a 4x4 RenderTexture as its main texture.
            renderer.sharedMaterial = new Material(Shader.Find("Standard")) { mainTexture = new RenderTexture(4, 4, 0) };
            renderer.gameObject.SetActive(true);
            Process<GenerateHeatMapSvoProcess>((x, y, z) => true, out _, p => p.resultRenderer = renderer);

            // The cast succeeds only if mainTexture was replaced by a Texture2D; the all-solid
            // model gives white at (3,3).
            Assert.Equal(Color.white, ((Texture2D)renderer.material.mainTexture).GetPixel(3, 3));
        }
    }
}
