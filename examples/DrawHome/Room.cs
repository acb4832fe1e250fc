/*
 * Builds the scene the commands run against, once per Commands.Start. Unless the DRAWHOME_SERVER
 * setting is external, it starts one local server for the whole process on DRAWHOME_PORT. It then
 * copies the bundled content folder into the asset-bundle path and creates scene A001. The scene
 * holds an event system, an inside-orbit camera and a House of tagged quads with their own
 * materials, plus a panorama tree and the ModeStaticClass wired to them. It also gets an HXShare
 * with a hidden panel and two buttons. Three frames pass before it returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DrawHomePlayer
{
    // What the design scene "A001" holds: a small room (inside panorama), its ModeStaticClass, the camera and the EventSystem.
    public static class Room
    {
        /// <summary>
        /// Because this field is static, the server outlives later Builds and starts at most once
        /// per process; it stays null when the server is external.
        /// </summary>
        public static DrawHomeServer.Server Server;

        public static void Build()
        {
            if (Server == null && GlobalClass.Setting("DRAWHOME_SERVER", "") != "external")
            {
                Server = new DrawHomeServer.Server();
                Server.Start(int.Parse(GlobalClass.Setting("DRAWHOME_PORT", "5080")), Application.persistentDataPath + "/Server");
            }
            string content = AppContext.BaseDirectory + "content";
            // Every Build copies all content again, overwriting files of the same name and
            // recreating nested folders under the target.
            foreach (string file in Directory.GetFiles(content, "*", SearchOption.AllDirectories))
            {
                string to = GlobalClass.GetAssetBunlde_Path() + "/" + Path.GetRelativePath(content, file);
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to, true);
            }
            GlobalClass.OpenSceneName = "A001";
            // The scene is made active before anything is created, because new objects go into the
            // active scene, and Commands.Changes walks only that scene.
            SceneManager.SetActiveScene(Player.CreateScene("A001"));

            new GameObject("EventSystem").AddComponent<EventSystem>();
            // The MainCamera tag lets Camera.main find it, which Commands.Point uses to place the
            // mouse over a surface.
            GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.transform.position = new Vector3(0, 1.5f, -1.9f);
            cam.AddComponent<Camera>().fieldOfView = 90;
            cam.AddComponent<CameraOrbit>().RotationType = CameraRotationType.Inside;

            Transform house = new GameObject("House").transform;
            // Each array holds four corners as x, y, z triples relative to position: the floor
            // spans 4 by 4 m at height 0 and each wall 4 m wide by 3 m high. The last argument
            // becomes _OpenZF, which is 1 only on Wall2 and Wall3.
            Surface(house, "Floor", "floor", new Vector3(0, 0, 0), new[] { -2f, 0, -2, 2, 0, -2, 2, 0, 2, -2, 0, 2 }, 0);
            Surface(house, "Wall1", "wall", new Vector3(0, 0, 2), new[] { -2f, 0, 0, 2, 0, 0, 2, 3, 0, -2, 3, 0 }, 0);
            // Wall1_z repeats Wall1's quad and is moved to layer ZhuanFeng after Surface put it on
            // House, so Commands.Surfaces, which lists only House, leaves it out.
            Surface(house, "Wall1_z", "Untagged", new Vector3(0, 0, 2), new[] { -2f, 0, 0, 2, 0, 0, 2, 3, 0, -2, 3, 0 }, 0).layer = LayerMask.NameToLayer("ZhuanFeng");
            // Only this overlay gets 6 by 4 tiling; the other materials keep the default 1 by 1.
            house.Find("Wall1_z").GetComponent<MeshRenderer>().sharedMaterial.mainTextureScale = new Vector2(6, 4);
            Surface(house, "Wall2", "wall", new Vector3(2, 0, 0), new[] { 0f, 0, -2, 0, 0, 2, 0, 3, 2, 0, 3, -2 }, 1);
            Surface(house, "Wall3", "beijingqiang", new Vector3(-2, 0, 0), new[] { 0f, 0, 2, 0, 0, -2, 0, 3, -2, 0, 3, 2 }, 1);
            // Yaoxian1 is a strip 0.1 m high starting 1 m up, set 1 cm inside Wall2 at x 2.
            Surface(house, "Yaoxian1", "yaoxian", new Vector3(1.99f, 1, 0), new[] { 0f, 0, -2, 0, 0, 2, 0, 0.1f, 2, 0, 0.1f, -2 }, 0);
            // A border line along the foot of Wall1: 4 m long (x scale), its texture repeats by length.
            Surface(house, "Bodaxian1", "bodaxian", new Vector3(0, 0.05f, 1.99f), new[] { -0.5f, -0.05f, 0, 0.5f, -0.05f, 0, 0.5f, 0.05f, 0, -0.5f, 0.05f, 0 }, 0).transform.localScale = new Vector3(4, 1, 1);

            Transform pano = new GameObject("Panorama").transform;
            pano.SetParent(house, false);
            // The panorama objects have no House layer, so Commands.Surfaces skips them even
            // though they sit under House.
            GameObject reflection = Child(pano, "FloorReflection", Vector3.zero);
            reflection.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            Child(pano, "Sphere", Vector3.zero).AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            GameObject location = Child(Child(pano, "Focus", Vector3.zero).transform, "Location", Vector3.zero);
            Child(location.transform, "Floor", new Vector3(0, 0, 0.5f));
            Child(location.transform, "Wall1", new Vector3(0, 1.5f, 2));

            // The component sits under House, so its parent is House, and Commands.Surfaces
            // searches the room's quads from there.
            ModeStaticClass mode = Child(house, "ModeStaticClass", Vector3.zero).AddComponent<ModeStaticClass>();
            mode.IsPanoramic = true;
            mode.CameraOrbitController = cam.GetComponent<CameraOrbit>();
            mode.LocationObject = location;
            mode.FloorReflectionGO = reflection;

            // The layout share of this scene (layout 1 of SceneData.xml) with its panel.
            HXShare share = new GameObject("HXShare").AddComponent<HXShare>();
            share.HXId = "1";
            share.HXNumber = "H001";
            share.HXImagePath = GlobalClass.GetAssetBunlde_Path() + "/A001.jpg";
            share.ImageSize = "1024*512";
            share.HXPoints = new List<HXFPointInformation> { new HXFPointInformation { Text = "客厅", Position = "0.500,0.500" } };
            // The panel starts hidden and 415 units right of its anchor; Submit and Hide are plain
            // objects whose Buttons call HXShare directly.
            share.Panel = UI(share.transform, "HXPanel");
            share.Panel.gameObject.SetActive(false);
            share.Panel.anchoredPosition = new Vector2(415, 0);
            share.List = UI(share.Panel, "List");
            UI(share.Panel, "Submit").gameObject.AddComponent<Button>().onClick.AddListener(share.Submit);
            UI(share.Panel, "Hide").gameObject.AddComponent<Button>().onClick.AddListener(share.HidePanel);
            Player.Frames(3);
        }

        static RectTransform UI(Transform parent, string name)
        {
            GameObject go = new GameObject(name) { layer = LayerMask.NameToLayer("UI") };
            go.transform.SetParent(parent, false);
            return go.AddComponent<RectTransform>();
        }

        static GameObject Child(Transform parent, string name, Vector3 position)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            // The position is local, so the values passed in are relative to the parent.
            go.transform.localPosition = position;
            return go;
        }

        // A quad on layer House with mesh, collider and a tile material carrying the grout properties the shaders have.
        static GameObject Surface(Transform house, string name, string tag, Vector3 position, float[] v, float openZF)
        {
            GameObject go = Child(house, name, position);
            go.tag = tag;
            go.layer = LayerMask.NameToLayer("House");
            Mesh mesh = new Mesh { name = name };
            Vector3[] vertices = new Vector3[4];
            // Reads v in threes: corner i is v[3i], v[3i+1], v[3i+2].
            for (int i = 0; i < 4; i++) vertices[i] = new Vector3(v[i * 3], v[i * 3 + 1], v[i * 3 + 2]);
            mesh.vertices = vertices;
            // The two triangles 0-2-1 and 0-3-2 cover the quad, and their winding decides which
            // side the recalculated normals face.
            mesh.triangles = new[] { 0, 2, 1, 0, 3, 2 };
            // UVs run from (0,0) to (1,1) over the corners in order, so mainTextureScale alone
            // decides how often a texture repeats.
            mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
            mesh.RecalculateNormals();
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            // The MeshCollider uses the same mesh, so raycasts hit exactly the visible quad.
            go.AddComponent<MeshCollider>().sharedMesh = mesh;
            Material m = new Material(Shader.Find("MyShader/Zhuan")) { name = name };
            m.SetFloat("_OpenZF", openZF);
            // _ZFWidth, _ZFType, _TypeWidth, _TypeDirection and _Angle all start at 0, with a
            // white _ZFColor and _ZhuanFeng at one.
            foreach (string p in new[] { "_ZFWidth", "_ZFType", "_TypeWidth", "_TypeDirection", "_Angle" }) m.SetFloat(p, 0);
            m.SetColor("_ZFColor", Color.white);
            m.SetVector("_ZhuanFeng", Vector4.one);
            go.AddComponent<MeshRenderer>().sharedMaterial = m;
            return go;
        }
    }
}
