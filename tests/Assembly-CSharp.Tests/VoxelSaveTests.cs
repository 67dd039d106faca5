using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class VoxelSaveTests : VoxelTest, IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "voxel-save-tests-" + Guid.NewGuid().ToString("N"));

        public VoxelSaveTests() { Directory.CreateDirectory(folder); }

        void IDisposable.Dispose()
        {
            Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>A save system on its own object, as the scene sets it up.</summary>
        static T SaveSystem<T>(SvoFilter target, UndoManager undoManager = null) where T : VoxelsSaveSystem
        {
            T system = Build<T>(typeof(T).Name);
            system.targetSvo = target;
            system.undoManager = undoManager;
            if (system is StlVoxelsSaveSystem stl)
            {
                stl.vectorizer = Build<SimpleCubesSvoVectorizer>("Vectorizer");
                stl.voxelizer = Build<SimpleMeshVoxelizer>("Voxelizer");
                ((SimpleMeshVoxelizer)stl.voxelizer).maxDepth = 2;
                ((SimpleMeshVoxelizer)stl.voxelizer).voxelsPerUnit = 1;
            }
            system.gameObject.SetActive(true);
            return system;
        }

        static Button ButtonFor(string name, UnityAction<InputField> call, InputField path)
        {
            Button button = Build<Button>(name);
            EngineHost.AddPersistentListener(button.onClick, call, path);
            button.gameObject.SetActive(true);
            return button;
        }

        static HashSet<Vector3> Centers(SparseVoxelOctree svo) => new HashSet<Vector3>(Solid(svo).Select(v => svo.ToLocalPosition(v)));

        [Fact]
        public void ANativeFileLoadsBackTheSameVoxelsAndTheLoadCanBeUndone()
        {
            UndoManager manager = Build<UndoManager>("UndoManager");
            manager.autoSaveOnMouseUp = true;
            manager.gameObject.SetActive(true);
            SvoFilter source = Filter(Ball(), "Source");
            var before = SparseVoxelOctree.CreateInstance(new vec3i(1, 1, 1), 2, 1, Vector3.zero);
            before.Set(new vec3i(0, 0, 0), true);
            SvoFilter target = Filter(before, "Target");
            InputField path = Build<InputField>("Path");
            path.gameObject.SetActive(true);
            Button save = ButtonFor("Save", SaveSystem<SvoVoxelsSaveSystem>(source).SaveToFile, path);
            Button load = ButtonFor("Load", SaveSystem<SvoVoxelsSaveSystem>(target, manager).LoadFromFile, path);
            EngineHost.RunFrame();

            EngineHost.TypeText(path.gameObject, Path.Combine(folder, "ball.svo"));
            EngineHost.Tap(save.gameObject, Vector2.zero);
            EngineHost.PointerDown(load.gameObject, Vector2.zero);
            EngineHost.RunFrame();
            EngineHost.PointerUp(load.gameObject, Vector2.zero); // loads; the release closes the undo group
            EngineHost.RunFrame();
            Assert.Equal(19, Solid(target.SharedSvo).Count);
            Assert.True(Solid(target.SharedSvo).SetEquals(Solid(source.SharedSvo)));

            manager.Undo();
            Assert.Equal(new[] { new vec3i(0, 0, 0) }, Solid(target.SharedSvo));
            manager.Redo();
            Assert.True(Solid(target.SharedSvo).SetEquals(Solid(source.SharedSvo)));
        }

        [Fact]
        public void AnStlFileLoadsBackTheSameVoxels()
        {
            SvoFilter source = Filter(Ball(), "Source");
            SvoFilter target = Filter(null, "Target");
            string file = Path.Combine(folder, "ball.stl");

            SaveSystem<StlVoxelsSaveSystem>(source).SaveToFile(file);
            SaveSystem<StlVoxelsSaveSystem>(target).LoadFromFile(file);

            Assert.Equal("binary_stl", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(file), 0, 10));
            Assert.Equal(Centers(source.SharedSvo), Centers(target.SharedSvo));
        }

        [Theory]
        [InlineData(2, 1, 1)]
        [InlineData(3, 1, 1)]
        [InlineData(4, 4, 4)]
        public void AnStlFileOfABlockLoadsBackTheSameVoxels(int width, int height, int depth)
        {
            var block = SparseVoxelOctree.CreateInstance(new vec3i(1, 1, 1), 2, 1, Vector3.zero);
            for (int i = 0; i < width * height * depth; i++)
                block.Set(i % width, i / width % height, i / width / height, true);
            SvoFilter source = Filter(block, "Source");
            SvoFilter target = Filter(null, "Target");
            string file = Path.Combine(folder, "block.stl");

            SaveSystem<StlVoxelsSaveSystem>(source).SaveToFile(file);
            SaveSystem<StlVoxelsSaveSystem>(target).LoadFromFile(file);

            Assert.Equal(width * height * depth, Solid(target.SharedSvo).Count);
            Assert.Equal(Centers(source.SharedSvo), Centers(target.SharedSvo));
        }

        [Fact]
        public void AnStlImportWithoutMergingKeepsTheFacesOutward()
        {
            var stl = new MemoryStream();
            var vectorizer = new GameObject("Vectorizer").AddComponent<SimpleCubesSvoVectorizer>();
            SparseVoxelOctree ball = Ball();
            StlUtility.ExportMesh(vectorizer.GetWholeSvoMeshBuffers(ball), new BinaryWriter(stl));
            Mesh mesh = StlUtility.ImportMesh("ball", new BinaryReader(new MemoryStream(stl.ToArray())), false, false);

            var voxelizer = new GameObject("Voxelizer").AddComponent<SimpleMeshVoxelizer>();
            voxelizer.maxDepth = 2;
            voxelizer.voxelsPerUnit = 1;
            voxelizer.Voxelize(mesh);
            Assert.Equal(Centers(ball), Centers(voxelizer.resultSvo));
        }

        [Fact]
        public void AnObjFileParsesEvenWhereCommasMarkDecimals()
        {
            var svo = SparseVoxelOctree.CreateInstance(new vec3i(1, 1, 1), 2, 2, Vector3.zero);
            svo.Set(new vec3i(1, 1, 1), true); // spans 0.5 to 1 in local units
            var system = Build<ObjVoxelsSaveSystem>("Obj");
            system.targetSvo = Filter(svo);
            system.vectorizer = Build<CheapSvoVectorizer>("Vectorizer");
            system.gameObject.SetActive(true);
            string file = Path.Combine(folder, "voxel.obj");
            CultureInfo culture = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            CultureInfo.CurrentCulture = comma;
            try { system.SaveToFile(file); }
            finally { CultureInfo.CurrentCulture = culture; }

            var vertices = new List<Vector3>();
            var faces = new List<int>();
            foreach (string[] p in File.ReadAllLines(file).Select(l => l.Split(' ')))
            {
                if (p[0] == "v")
                    vertices.Add(new Vector3(Float(p[1]), Float(p[2]), Float(p[3])));
                else if (p[0] == "f")
                    faces.AddRange(p.Skip(1).Select(int.Parse));
            }
            Assert.Equal(8, vertices.Count);
            Assert.All(faces, i => Assert.InRange(i, 1, vertices.Count));
            Assert.Equal(new Vector3(0.5f, 0.5f, -1f), vertices.Aggregate(Vector3.Min));
            Assert.Equal(new Vector3(1f, 1f, -0.5f), vertices.Aggregate(Vector3.Max));
        }

        static float Float(string s) => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
    }
}
