// The engine's scenes, built in code: each level's objects with the components and settings its scripts
// look for (names, cameras, sticks, floors), as the engine's scene files held them.
using UnityEngine;

public static class Levels
{
    public static void Register()
    {
        EngineHost.RegisterLevel(0, "Start", Start);
        EngineHost.RegisterLevel(1, "MainMenu", MainMenu);
        EngineHost.RegisterLevel(2, "Play", Play);
        EngineHost.RegisterLevel(3, "Purchase", Purchase);
        EngineHost.RegisterLevel(5, "ControllerSetup", ControllerSetup);
        EngineHost.RegisterLevel(6, "Import", Import);
    }

    static GameObject Camera(string name, Vector3 pos)
    {
        var go = new GameObject(name);
        go.transform.position = pos;
        go.AddComponent<Camera>();
        go.AddComponent<AudioListener>();
        return go;
    }

    static void Menu<T>() where T : MonoBehaviour
    {
        Camera("Camera", new Vector3(0, 0, 0)).AddComponent<T>();
    }

    // the loading scene: its camera and the Context, with the floor prefab the scene gave it
    static void Start()
    {
        Camera("Camera", Vector3.zero);
        var go = new GameObject("Context");
        go.SetActive(false);
        Context ctx = go.AddComponent<Context>();
        ctx.floorObject1 = Resources.Load<GameObject>("landscapes/Common/FloorObject");
        go.SetActive(true);
    }

    // MainMenu and ImportMenu turn the scene's light off under a sky dome
    static void MainMenu()
    {
        Menu<MainMenu>();
        Light();
    }

    static void Import()
    {
        Menu<ImportMenu>();
        Light();
    }

    // the gamepad wizard watches the Controller, which reads its sticks
    static void ControllerSetup()
    {
        Menu<ControllerMenu>();
        Sticks();
    }

    static void Light()
    {
        var light = new GameObject("DirectionalLight");
        light.transform.rotation = Quaternion.Euler(50, -30, 0);
        light.AddComponent<Light>();
    }

    static void Sticks()
    {
        new GameObject("Controller").AddComponent<Controller>();
        Stick("LStick", 0.25f, 4, 3);
        Stick("RStick", 0.75f, 1, 2);
    }

    static void Play()
    {
        GameObject cam = Camera("GameCamera", Vector3.zero);
        cam.AddComponent<LevelMenu>();
        cam.AddComponent<LookAtCamera>();
        cam.AddComponent<ScreenShot>();

        GameObject close = new GameObject("CloseUpCam");
        close.AddComponent<Camera>();
        close.AddComponent<CloseUpCam>();

        Sticks();
        Light();

        // the scene's floor, under a field's own ground (its floor object, -1.7) and a lake's bottom (-4)
        GameObject grass = GameObject.CreatePrimitive(PrimitiveType.Plane);
        grass.name = "GrassFloor";
        grass.transform.position = new Vector3(0, -4f, 0);
        grass.transform.localScale = new Vector3(100, 1, 100);
        grass.isStatic = true;
        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        cube.name = "FloorCube";
        cube.transform.position = new Vector3(0, -4.5f, 0);
        cube.transform.localScale = new Vector3(1000, 1, 1000);
        cube.isStatic = true;
    }

    // a touch stick on its half of the screen; channels: 1 aileron, 2 elevator, 3 throttle, 4 rudder (mode 2)
    static void Stick(string name, float x, int xChannel, int yChannel)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, 0.25f, 0);
        go.AddComponent<GUITexture>().pixelInset = new Rect(-32, -32, 64, 64);
        Joystick js = go.AddComponent<Joystick>();
        js.touchzoneRelPos = new Rect(x, 0.5f, 0.5f, 1f);
        js.xChannel = xChannel;
        js.yChannel = yChannel;
    }

    static void Purchase()
    {
        Menu<PurchaseMenu>();
        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        cube.name = "Cube";
        cube.transform.position = new Vector3(4, 0.15f, 0);
        // the background cube spins on its own texture; "Cube" shows the item's image
        GameObject.CreatePrimitive(PrimitiveType.Cube).AddComponent<RotCube>().name = "BackCube";
    }
}
