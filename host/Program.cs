// The engine's part at start, as the scenes "Loader" and "Main" held it: their root objects, then
// the frame loop driven by typed lines (frames N, click PATH, type PATH TEXT, tap X Y, drag X1 Y1 X2 Y2 STEPS [X3 Y3 ...], key NAME, screen, quit).
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    /// <summary>Gives the engine the root objects of the two scenes the game loads by name.</summary>
    public static void RegisterScenes()
    {
        // The root is built inactive and its Text and Button references are filled in first, so
        // Loader's fields are already set when the object turns active; Unity runs Awake and
        // OnEnable of an inactive object's components only at that point.
        Engine.RegisterScene("Loader", () =>
        {
            GameObject go = new GameObject("Loader");
            go.SetActive(false);
            Loader loader = go.AddComponent<Loader>();
            loader.lblText = Child<Text>(go, "Label");
            loader.IDLabel = Child<Text>(go, "IDLabel");
            loader.btnDownload = Child<Button>(go, "Download");
            loader.btnRetry = Child<Button>(go, "Retry");
            go.SetActive(true);
            new GameObject("FBManager").AddComponent<FBManager>();
        });
        Engine.RegisterScene("Main", () =>
        {
            GameObject camera = new GameObject("Main Camera");
            // Camera.main looks cameras up by this tag, so code that reads Camera.main gets this
            // camera and not the UI camera.
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraJitter>();
            GameObject uiCamera = new GameObject("UICamera");
            uiCamera.AddComponent<Camera>();
            uiCamera.AddComponent<UICamera>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            GameObject main = new GameObject("Main");
            // This follows the same order as the Loader root: firstScene is set while the object
            // is inactive, so it is in place before Main's Awake runs.
            main.SetActive(false);
            main.AddComponent<Main>().firstScene = SceneTypes.Login;
            main.SetActive(true);
        });
    }

    /// <summary>
    /// Each call makes a new child object with the given name under the parent and returns the
    /// component added to it.
    /// </summary>
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child.AddComponent<T>();
    }

    public static void Main()
    {
        RegisterScenes();
        Application.LoadLevel("Loader");
        string line;
        // Reading stops at the end of input or once the engine reports a quit. At the end of
        // input, frames keep running after this loop until a quit is requested.
        while ((line = Console.ReadLine()) != null && !Engine.QuitRequested)
        {
            // The line is split into at most three words, so the last word keeps its inner spaces:
            // "type Form/Name hello big world" gives type, Form/Name and "hello big world".
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            switch (words[0])
            {
                case "frames": Engine.Frames(int.Parse(words[1])); break;
                // Substring(6) drops "click " from the trimmed line, so the path may hold spaces:
                // "click Menu/Play Now" looks up Menu/Play Now.
                case "click": if (!Engine.Click(line.Trim().Substring(6))) Console.WriteLine("no such object"); break;
                case "type":
                    GameObject field = Engine.Find(words[1]);
                    if (field == null) Console.WriteLine("no such object");
                    else field.GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
                    break;
                case "tap": Engine.Tap(float.Parse(words[1]), float.Parse(words[2])); break;
                case "drag":
                    // drag needs every number, so the line is split again without a limit. "drag 0
                    // 0 100 0 10 100 50" passes STEPS 10 and the points (0,0), (100,0) and
                    // (100,50); the loop below skips a lone trailing number.
                    string[] d = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var points = new System.Collections.Generic.List<Vector2> { new Vector2(float.Parse(d[1]), float.Parse(d[2])), new Vector2(float.Parse(d[3]), float.Parse(d[4])) };
                    for (int i = 6; i + 1 < d.Length; i += 2) points.Add(new Vector2(float.Parse(d[i]), float.Parse(d[i + 1])));
                    Engine.Drag(int.Parse(d[5]), points.ToArray());
                    break;
                // Enum.Parse is case-sensitive here, so the name must match a KeyCode member
                // exactly, such as Return.
                case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1])); break;
                case "screen": Console.Write(Engine.Dump()); break;
                // quit leaves at once and skips the frame loop that follows.
                case "quit": return;
                default: Console.WriteLine("commands: frames N, click PATH, type PATH TEXT, tap X Y, drag X1 Y1 X2 Y2 STEPS [X3 Y3 ...], key NAME, screen, quit"); break;
            }
        }
        while (!Engine.QuitRequested) Engine.Frame();
    }
}
