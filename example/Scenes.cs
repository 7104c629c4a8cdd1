/*
 * Builds each scene's objects and components in code when Engine loads that scene by index,
 * assigning the textures, styles, rects and references between components that the game scripts
 * read. Scene 0 holds the start-up logic and scene 1 the main menu. Scene 2 builds the map, the
 * managers, the player with its camera and arm, the touch GUI, the inventory, the tutorial and the
 * pause menu. The map comes first because the later Awakes read Map.Instance, and several objects
 * start inactive or disabled until the game shows them. Tex, Style and Child are also used by
 * Prefabs.
 */
using UnityEngine;

/// <summary>
/// Unity's part: the three scenes the code loads and the prefabs it loads by name, built as the
/// editor would have built them, with the inspector values the code expects. Textures are blank
/// placeholders named after their fields; positions and rects are in GUI units (1024x600).
/// </summary>
public static class Scenes
{
    /// <summary>
    /// These indices are the ones SceneManager.LoadScene takes, and Program loads 0. Registering
    /// the prefabs here as well lets one call set everything up.
    /// </summary>
    public static void RegisterAll()
    {
        Engine.RegisterScene(0, "Startup", BuildStartup);
        Engine.RegisterScene(1, "Main Menu", BuildMainMenu);
        Engine.RegisterScene(2, "Game", BuildGame);
        Prefabs.RegisterAll();
    }

    // ---- scene 0: start-up ----

    static void BuildStartup()
    {
        GameObject go = new GameObject("GameSetup");
        go.AddComponent<GameSetup>();
        // Startup sits on the same object as GameSetup, the object named GameSetup.
        Startup startup = go.AddComponent<Startup>();
        startup.StarActive = Tex("StarActive");
        startup.StarInactive = Tex("StarInactive");
        startup.FondoDialog = Tex("FondoDialog", 500, 400);
        startup.skin = new GUISkin();
        startup.skin.customStyles.Add(Style("RateItText"));
    }

    // ---- scene 1: main menu ----

    static void BuildMainMenu()
    {
        MainMenu menu = new GameObject("MainMenu").AddComponent<MainMenu>();
        // Full-screen backgrounds use the GUI size of 1024x600; textures given no size get the
        // default of 64x64.
        menu.FondoPrincipal = Tex("FondoPrincipal", 1024, 600);
        menu.FondoMundo = Tex("FondoMundo", 1024, 600);
        menu.BotonDelete = Tex("BotonDelete");
        menu.SignIn = Tex("SignIn");
        menu.Logros = Tex("Logros");
        menu.leaderboard = Tex("leaderboard");
        menu.FacebookLogin = Tex("FacebookLogin");
        menu.FacebookInvite = Tex("FacebookInvite");
        menu.ShareButton = Tex("ShareButton");
        menu.blackSquare = Tex("blackSquare");
        menu.progressTexture = Tex("progressTexture");
        menu.getOnGooglePlay = Tex("getOnGooglePlay");
        menu.verticalScrollSkin = new GUISkin();
        menu.textoVersion = Style("textoVersion");
    }

    // ---- scene 2: the game ----

    static void BuildGame()
    {
        // The phone's plug-in answers to the object named GameSetup in every scene.
        new GameObject("GameSetup").AddComponent<GameSetup>();

        // Map first: its Awake sets Map.Instance, which the later Awakes read.
        GameObject mapObject = new GameObject("Map");
        Map map = mapObject.AddComponent<Map>();
        // ParentItems is a child of the Map object and is handed to Map through this field.
        map.ParentItems = Child(mapObject, "ParentItems");

        new GameObject("TOD").AddComponent<TOD>();
        new GameObject("GameStateManager").AddComponent<GameStateManager>();
        new GameObject("ScreenShotGUI").AddComponent<ScreenShotGUI>();
        new GameObject("HelpGUI").AddComponent<HelpGUI>();
        new GameObject("ChunkSaver").AddComponent<ChunkSaver>();

        // The crosshair; CharacterInputController hides it under touch controls.
        MostrarImagen mira = new GameObject("Mira").AddComponent<MostrarImagen>();
        mira.imagen = Tex("Mira", 32, 32);
        // The crosshair is centred: (1024 - 32) / 2 = 496 and (600 - 32) / 2 = 284.
        mira.posicion = new Rect(496, 284, 32, 32);

        // The player: body, motor, builder; the camera is a child at eye height.
        GameObject player = new GameObject("Player");
        // Added before CharacterMotor, whose Awake fetches the CharacterController from the same
        // object.
        player.AddComponent<CharacterController>();
        player.AddComponent<CharacterMotor>();
        MouseLook lookBody = player.AddComponent<MouseLook>();
        // The body turns only on the horizontal axis; the camera's own MouseLook below turns only
        // on the vertical axis, so yaw and pitch are split between the two objects.
        lookBody.axes = MouseLook.RotationAxes.MouseX;
        CharacterInputController input = player.AddComponent<CharacterInputController>();
        Builder builder = player.AddComponent<Builder>();
        player.AddComponent<TNTExplosions>();
        builder.digClip = new AudioClip("digClip");
        builder.putBlockClip = new AudioClip("putBlockClip");

        GameObject cameraObject = Child(player, "Main Camera");
        // Eye height is 0.7 above the player's origin.
        cameraObject.transform.localPosition = new Vector3(0, 0.7f, 0);
        Camera camera = cameraObject.AddComponent<Camera>();
        MouseLook lookCamera = cameraObject.AddComponent<MouseLook>();
        lookCamera.axes = MouseLook.RotationAxes.MouseY;

        GameObject rightArm = Child(cameraObject, "RightArm");
        // The arm sits to the right of, below and in front of the camera, scaled to 0.3. Its
        // MeshFilter becomes the inventory's objetoMano.
        rightArm.transform.localPosition = new Vector3(0.5f, -0.4f, 0.8f);
        rightArm.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        MeshFilter hand = rightArm.AddComponent<MeshFilter>();
        rightArm.AddComponent<MeshRenderer>();

        input.camara = camera;
        input.cameraPivot = cameraObject.transform;
        input.RightArm = rightArm;
        input.planoBajoAgua = Plane(cameraObject, "planoBajoAgua");
        input.planoFadeOut = Plane(cameraObject, "planoFadeOut");
        // All three maximum speeds are set to 1.
        input.forwardMaxSpeed = 1;
        input.sidestepMaxSpeed = 1;
        input.backwardMaxSpeed = 1;
        input.circulo = Tex("circulo", 192, 192);
        input.blackSquare = Tex("blackSquare");
        input.jump = Tex("jump", 150, 150);
        input.fly = Tex("fly", 150, 150);
        input.progressTexture = Tex("progressTexture");

        // The touch controls, shown when the world has loaded. Zones are in GUI units with the
        // origin at the bottom left: joystick bottom left, jump bottom right, rotate the rest.
        GameObject gui = new GameObject("GUI");
        gui.SetActive(false);
        input.gui = gui;

        Rect joystickZone = new Rect(0, 0, 300, 300);
        // 874 = 1024 - 150, so the jump zone sits flush with the right edge at the bottom.
        Rect jumpZone = new Rect(874, 0, 150, 150);
        GameObject joystick = Child(gui, "Joystick");
        input.joystickPad = Pad(joystick, joystickZone);
        Image(joystick, Tex("joystick", 300, 300), joystickZone, 1);
        // A 100x100 knob at (100,100) is centred in the 300x300 joystick zone, with its middle at
        // 150,150. It uses draw order 0, while the zone image uses 1.
        input.joystickPunto = Image(Child(joystick, "JoystickPunto"), Tex("joystickPunto", 100, 100), new Rect(100, 100, 100, 100), 0);

        GameObject jumpButton = Child(gui, "JumpPad");
        input.jumpPad = Pad(jumpButton, jumpZone);
        Image(jumpButton, input.jump, jumpZone, 1);

        // Not the joystick, the jump pad, the quick bar or the camera button.
        TouchScroll rotate = Pad(Child(gui, "RotatePad"), new Rect(0, 0, 1024, 600),
            joystickZone, jumpZone, new Rect(356, 0, 410, 100), new Rect(5, 531, 64, 64));
        // The controller and both MouseLooks are given this same pad.
        input.rotateTouchPad = rotate;
        lookBody.rotateTouchPad = rotate;
        lookCamera.rotateTouchPad = rotate;

        // Under the gui object too: it wakes when the world has loaded.
        InventoryGUI inventory = Child(gui, "InventoryGUI").AddComponent<InventoryGUI>();
        // The inventory gets the jump and joystick objects.
        inventory.jumpButton = jumpButton;
        inventory.joystick = joystick;
        inventory.verticalScroll = new GUISkin();
        inventory.estiloDebug = Style("estiloDebug");
        inventory.FondoInventario = Tex("FondoInventario", 1024, 600);
        inventory.PestaniaBloqueada = Tex("PestaniaBloqueada", 890, 365);
        inventory.Camara = Tex("Camara");
        inventory.InventoryTexture = Tex("InventoryTexture", 80, 80);
        inventory.objetoMano = hand;
        // The tabs follow BlockPestania order, so entry i is the tab whose value is i.
        inventory.BotonesPestanas = new InventoryGUI.StructBotonesPestanas[] {
            Tab(BlockPestania.Blocks, EnumWords.Blocks),
            Tab(BlockPestania.Object, EnumWords.Objects),
            Tab(BlockPestania.Furniture, EnumWords.Furniture),
            Tab(BlockPestania.Plants, EnumWords.Plants)
        };

        // The tutorial starts hidden; the pause menu's Help button shows it.
        GameObject tutorialObject = new GameObject("Tutorial");
        tutorialObject.SetActive(false);
        TutorialManager tutorial = tutorialObject.AddComponent<TutorialManager>();
        tutorial.checkMark = Tex("checkMark", 100, 100);
        tutorial.helperArrow = Image(Child(tutorialObject, "HelperArrow"), Tex("helperArrow"), new Rect(0, 0, 64, 64), 0);
        tutorial.successAudioClip = new AudioClip("successAudioClip");
        // These points are in GUI units, like the zones above.
        tutorial.GamePadPosition = new Vector2(118, 300);
        tutorial.JumpButtonPosition = new Vector2(917, 150);
        tutorial.QuickInventoryPosition = new Vector2(368, 90);
        tutorial.InventoryBlockPosition = new Vector2(77, 426);
        tutorial.styleText = Style("styleText");
        tutorial.styleButton = Style("styleButton");

        // Shown only while paused.
        PauseGUI pause = new GameObject("PauseGUI").AddComponent<PauseGUI>();
        // Disabled from the start; the pause state turns it on.
        pause.enabled = false;
        pause.fondo = Tex("fondo", 1024, 600);
        pause.SignIn = Tex("SignIn");
        pause.leaderboard = Tex("leaderboard");
        pause.Logros = Tex("Logros");
        pause.Controller = input;
        // The tutorial object that the pause menu's Help button shows.
        pause.TutorialCanvas = tutorialObject;
        pause.estilo = Style("estilo");
    }

    // ---- helpers shared with Prefabs ----

    internal static Texture Tex(string name, int width = 64, int height = 64)
    {
        // Textures given no size are 64x64.
        return new Texture(name, width, height);
    }

    internal static GUIStyle Style(string name)
    {
        GUIStyle style = new GUIStyle();
        // The name is the only value set on the style.
        style.name = name;
        return style;
    }

    internal static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        // Passing false keeps the child's local position, rotation and scale relative to the
        // parent, so it starts at the parent's origin.
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static GameObject Plane(GameObject parent, string name)
    {
        GameObject plane = Child(parent, name);
        // A cube mesh half a unit in front of the parent, created inactive.
        plane.transform.localPosition = new Vector3(0, 0, 0.5f);
        plane.AddComponent<MeshFilter>().sharedMesh = Prefabs.Cube();
        plane.AddComponent<MeshRenderer>();
        plane.SetActive(false);
        return plane;
    }

    static TouchScroll Pad(GameObject go, Rect zone, params Rect[] noTouch)
    {
        TouchScroll pad = go.AddComponent<TouchScroll>();
        pad.touchZone = zone;
        // The extra rects are areas the pad ignores; when none are passed, the array is empty.
        pad.noTouchZone = noTouch;
        return pad;
    }

    static MostrarImagen Image(GameObject go, Texture texture, Rect position, int order)
    {
        MostrarImagen image = go.AddComponent<MostrarImagen>();
        image.imagen = texture;
        image.posicion = position;
        // The order value is stored in ordenDibujo.
        image.ordenDibujo = order;
        return image;
    }

    static InventoryGUI.StructBotonesPestanas Tab(BlockPestania tab, EnumWords word)
    {
        InventoryGUI.StructBotonesPestanas button = new InventoryGUI.StructBotonesPestanas();
        button.blockPestania = tab;
        button.word = word;
        return button;
    }
}
