/*
 * Draws and drives the block inventory: a four-slot hotbar shown whenever the character state is
 * not loading, and a tabbed window that lists the blocks of the current tab with a lock overlay.
 * Picking a block in either place records it and hands it to the scene's Builder; the window also
 * writes it into the selected hotbar slot and raises SelectInventoryBlock. ChangeInventoryState
 * shows or hides the window and, with it, swaps touch controls, cursor lock and the show/hide
 * events. Several fields are static, so they are shared by all instances: tabsLocked keeps its
 * values across instances, while inventoryBlocks is reset in each Awake.
 */
using UnityEngine;
using System;

public class InventoryGUI : MonoBehaviour
{
	/// <summary>
	/// Ten lines drawn as labels by OnGUI only when debug is on and touch controls are off.
	/// </summary>
	public static string[] debugArray = new string[10];
	/// <summary>
	/// Hotbar contents; Awake replaces this with four entries, and OnGUI and ChangeObject index
	/// only 0 to 3.
	/// </summary>
	public static EnumBlocks[] inventoryBlocks = new EnumBlocks[5];
	public BlockSelection SelectInventoryBlock;

	public GameObject jumpButton;
	public GameObject joystick;

	private BlockSet blockSet;
	private static Builder builder;
	/// <summary>
	/// Cell size in pixels and cells per row, used both for the scroll content height and for each
	/// cell's position.
	/// </summary>
	private int blockSize = 88;	//TILE_SIZE
    private int blocksPerLine = 10;

	public GUISkin verticalScroll;
	public GUIStyle estiloDebug;
	// Pantalla
    public Texture FondoInventario;
    public Texture PestaniaBloqueada;
    public Texture Camara;

    public event Action OnInventoryShow;
    public event Action OnInventoryHide;

	private static InventoryGUI instance = null;
	public static InventoryGUI Instance { get { return instance; } }

    /// <summary>
    /// Chooses the hotbar layout and whether the jump button and joystick are shown.
    /// </summary>
    public static bool controlesTouch = true;

    public static bool showInventory = false;

    /// <summary>
    /// Filled on the first Awake with only tab 0 unlocked, then reused; Awake copies it into
    /// BotonesPestanas, which must hold at least four entries.
    /// </summary>
    public static bool[] tabsLocked;

    public StructBotonesPestanas[] BotonesPestanas;

    private BlockPestania currentPestania;

    /// <summary>
    /// Hotbar slot that a pick in the window writes into.
    /// </summary>
    private int selectedInventoryBarBlock;
    private EnumBlocks selectedInventoryWindowBlock;
    private Vector2 scrollPosition;

    public bool debug;

    public Texture InventoryTexture;


    public MeshFilter objetoMano;

	/// <summary>
	/// Disabling the behaviour also stops Unity from calling Update and OnGUI on it, so pausing
	/// hides both the hotbar and the window.
	/// </summary>
	void OnResume()
	{
		enabled = true;
		ChangeVisibilityControls(true);
	}

	void OnPause()
	{
		enabled = false;
		ChangeVisibilityControls(false);
	}

	/// <summary>
	/// Logs a second instance but still replaces instance; Map.Instance and a Builder in the scene
	/// must already exist, and the Builder is found before it is given block 0.
	/// </summary>
	void Awake()
	{
		if (tabsLocked == null)
		{
			tabsLocked = new bool[4];
			tabsLocked[0] = false;
			tabsLocked[1] = true;
			tabsLocked[2] = true;
			tabsLocked[3] = true;
		}

        for (int i = 0; i < tabsLocked.Length; i++)
            BotonesPestanas[i].locked = tabsLocked[i];

		if (instance != null)
			Debug.LogError("Ya esta definida la instancia de InventoryGUI chequear");

		instance = this;
		blockSet = Map.Instance.GetBlockSet();
		builder = (Builder)FindObjectOfType(typeof(Builder));
		builder.SetSelectedBlock(blockSet.GetBlock(0));
		inventoryBlocks = new EnumBlocks[]{EnumBlocks.Dirt, EnumBlocks.Stone, EnumBlocks.Sand, EnumBlocks.Wood};

        currentPestania = BlockPestania.Blocks;
    }

	void Update()
	{
		// E toggles only while playing, pause forces the window closed every frame, and Escape
		// closes it on key release.
		if (Input.GetKeyDown(KeyCode.E) && GameStateManager.manager.IsPlaying)
		{
			ChangeInventoryState(!showInventory);
		}

        if (GameStateManager.manager.IsPause)
        {
            ChangeInventoryState(false);
        }
		
		if (showInventory && Input.GetKeyUp(KeyCode.Escape))
		{
			ChangeInventoryState(false);
		}
    }

	/// <summary>
	/// Showing touch controls still depends on controlesTouch; hiding always turns both off.
	/// </summary>
	public void ChangeVisibilityControls(bool active)
	{
        if (active)
        {
            jumpButton.SetActive(controlesTouch);
            joystick.SetActive(controlesTouch);
        }
        else
        {
            jumpButton.SetActive(false);
            joystick.SetActive(false);
        }
    }
    
    /// <summary>
    /// For example, true hides the touch controls, shows and unlocks the cursor, calls
    /// GameSetup.MostrarPublicidadInventario, raises OnInventoryShow and reports the "Inventario"
    /// screen.
    /// </summary>
    public void ChangeInventoryState(bool active)
    {
        showInventory = active;
        ChangeVisibilityControls(!active);
        Cursor.visible = showInventory;

        if (showInventory)
		{
            GameSetup.MostrarPublicidadInventario();

			Cursor.lockState = CursorLockMode.None;
			if (OnInventoryShow != null)
				OnInventoryShow();
		}
		else
		{
			Cursor.lockState = CursorLockMode.Locked;
			if (OnInventoryHide != null)
				OnInventoryHide();
		}
        Analitycs.EnviarPantalla(showInventory ? "Inventario" : "Jugando");
    }

	void OnGUI()
	{
        // In IMGUI a lower depth draws on top, so this GUI sits behind GUIs with a smaller depth.
        GUI.depth = 10;
		GameSetup.RedimensionarGUI();

		// The window is drawn only in the running state; the hotbar below also shows in other
		// states except load.
		if (CharacterInputController.state == CharacterInputController.GameState.running && showInventory)
			DrawInventory();

        if (CharacterInputController.state != CharacterInputController.GameState.load)
        {
			if (controlesTouch)
			{
				int inventoriPosX = 360;
				int inventoriPosY = 515;
				int hotBarBlockWidth = 80;
				// The touch box is 90 px wider to cover the inventory toggle at x = 360 + 80 × 4 =
				// 680, next to the four slots.
				GUI.Box(new Rect(inventoriPosX - 4, inventoriPosY - 4, hotBarBlockWidth * 4 + 90, hotBarBlockWidth + 10), GUIContent.none);

				for (int i = 0; i < 4; i++)
				{
					int x = inventoriPosX + hotBarBlockWidth * i;
					if (Button(new Rect(x, inventoriPosY, hotBarBlockWidth, hotBarBlockWidth), blockSet.GetBlock(inventoryBlocks[i]), selectedInventoryBarBlock == i))
					{
						ChangeObject(i);
					}
				}
				if (GUI.Button(new Rect(inventoriPosX + hotBarBlockWidth * 4, inventoriPosY, hotBarBlockWidth, hotBarBlockWidth), InventoryTexture, GUIStyle.none))
				{
					ChangeInventoryState(!showInventory);
				}


				// The camera button only raises a flag on GameStateManager, and only while the
				// window is closed.
				if (!showInventory && GUI.Button(new Rect(5, 5, Camara.width, Camara.height), Camara, GUIStyle.none))
				{
					if (GameStateManager.manager != null)
						GameStateManager.manager.takeScreenshot = true;
				}
			}
			else
			{
				int inventoriPosX = 360;
				int inventoriPosY = 515;
				int hotBarBlockWidth = 80;
				GUI.Box(new Rect(inventoriPosX - 5, inventoriPosY - 5, hotBarBlockWidth * 4 + 10, hotBarBlockWidth + 10), GUIContent.none);

				for (int i = 0; i < 4; i++)
				{
					int x = inventoriPosX + hotBarBlockWidth * i;
					if (Button(new Rect(x, inventoriPosY, hotBarBlockWidth, hotBarBlockWidth), blockSet.GetBlock(inventoryBlocks[i]), selectedInventoryBarBlock == i))
					{
						ChangeObject(i);
					}
				}

				if (debug)
				{
					for (int i = 0; i < debugArray.Length; i++)
					{
						GUI.Label(new Rect(10, 10 + i * 25, 200, 20), debugArray[i], estiloDebug);
					}
				}
			}
        }
    }

    private void DrawInventory()
    {
        GUI.DrawTexture(new Rect(0, 0, FondoInventario.width, FondoInventario.height), FondoInventario);

        for (int i = 0; i < BotonesPestanas.Length; i++)
        {
            // Pestania is a shared style, so its text colour is reset for every tab: black for the
            // current tab, grey for the others.
            if (currentPestania == BotonesPestanas[i].blockPestania)
                StyleSet.Instance.Pestania.normal.textColor = Color.black;
            else
                StyleSet.Instance.Pestania.normal.textColor = new Color(0.4f, 0.4f, 0.4f, 1);

            if (GUI.Button(new Rect(38 + 150 * i, 46, 130, 30), LanguageSet.GetText(BotonesPestanas[i].word), StyleSet.Instance.Pestania))
            {
                currentPestania = BotonesPestanas[i].blockPestania;

                // Pages the switch does not match are reported as "Inventario".
                string pagina = "Inventario";

                switch (currentPestania)
                {
                    case BlockPestania.Blocks:
                        pagina = "PestaniaBloques";
                        break;
                    case BlockPestania.Object:
                        pagina = "PestaniaObjetos";
                        break;
                    case BlockPestania.Furniture:
                        pagina = "PestaniaMuebles";
                        break;
                    case BlockPestania.Plants:
                        pagina = "PestaniaPlantas";
                        break;
                }
                Analitycs.EnviarPantalla(pagina);
            }
        }
        int numBlocksPanel = blockSet.GetBlockPestaniaCount(currentPestania);
        GUI.skin = verticalScroll;
        

        // Content height is rows × blockSize; for example, 23 blocks gives (22 / 10) + 1 = 3 rows,
        // or 264 px, and 0 blocks gives (-1 / 10) + 1 = 1 row, since integer division truncates
        // toward zero.
        scrollPosition = GUI.BeginScrollView(new Rect(65, 86, 930, 355), scrollPosition, new Rect(0, 0, 840, (((numBlocksPanel - 1) / blocksPerLine) + 1) * blockSize));

        int num = 0;
        // num counts only blocks in the current tab, so the grid packs them; num 13 lands at (3 ×
        // 88, 1 × 88) = (264, 88).
        foreach (Block block in blockSet.GetBlocks())
        {
            if (block.GetBlockPestania() == currentPestania)
            {
                Rect rect = new Rect(
                    (num % blocksPerLine) * blockSize,
                    (num / blocksPerLine) * blockSize,
                    blockSize,
                    blockSize);
                // Button comes first in the condition, so each cell is drawn even while help is
                // shown or the tab is locked; only the pick is blocked.
                if (Button(rect, block, selectedInventoryWindowBlock == block.GetBlockType()) && !HelpGUI.showHelp && !BotonesPestanas[(int)currentPestania].locked)
                {

                    selectedInventoryWindowBlock = block.GetBlockType();
                    inventoryBlocks[selectedInventoryBarBlock] = block.GetBlockType();
                    builder.SetSelectedBlock(block);
                    
                    if (SelectInventoryBlock != null)
                        SelectInventoryBlock(block);
                }
                num++;
            }
        }
        GUI.EndScrollView();

        // BotonesPestanas is indexed by the BlockPestania value, so its order must match that
        // enum.
        if (BotonesPestanas[(int)currentPestania].locked)
        {
            GUI.DrawTexture(new Rect(60, 80, 890, 365), PestaniaBloqueada);
            GUI.Label(new Rect(60, 100, 890, 365), LanguageSet.GetText(EnumWords.TextLockedTab), StyleSet.Instance.lockedTab);

            if (GUI.Button(new Rect(400, 300, 200, 100), LanguageSet.GetText(EnumWords.Unlock), StyleSet.Instance.boton))
            {
                // The current tab's index is passed to GameSetup.VideoReward.
                GameSetup.VideoReward((int)currentPestania);
            }
        }
    }
    
    /// <summary>
    /// Draws a highlight box when selected, the block preview inset by 3 px, and an invisible
    /// button over it whose click is returned.
    /// </summary>
    private bool Button(Rect rect, Block block, bool selected)
    {
        if (selected)
        {
            GUI.Box(rect, GUIContent.none);
        }
        block.DrawPreview(new Rect(rect.x + 3, rect.y + 3, rect.width - 6, rect.height - 6));
        return GUI.Button(rect, GUIContent.none, GUIStyle.none);
    }

	/// <summary>
	/// A null block leaves the hand unchanged; Destroy takes effect at the end of the frame, and
	/// only the first child is removed.
	/// </summary>
	public void CambiarObjetoMano(Block block)
	{
        
        if (block != null)
        {
            //Destruir los prefabs que habia en la mano anteriormente
            if (objetoMano.gameObject.transform.childCount > 0)
            {
                Destroy(objetoMano.gameObject.transform.GetChild(0).gameObject, 0);
            }


            if (block is PrefabBlock)
            {
                objetoMano.mesh = null;

                // Prefab blocks load a hand model named "ObjetosMano/Mano" plus the prefab name
                // and parent it at unit scale; other blocks replace the mesh directly.
                GameObject handModel = Instantiate(PrefabList.Load("ObjetosMano/Mano" + ((PrefabBlock)block).GetPrefabName()), objetoMano.transform.position, objetoMano.transform.rotation);
                handModel.transform.parent = objetoMano.gameObject.transform;
                handModel.transform.localScale = new Vector3(1, 1, 1);
            }
            else
                objetoMano.mesh = block.Build().ToMesh(null);
        }
    }

	/// <summary>
	/// Keeps the window selection and the Builder in step with hotbar slot i, which must be 0 to 3.
	/// </summary>
	public void ChangeObject(int i)
	{
		selectedInventoryBarBlock = i;
		selectedInventoryWindowBlock = inventoryBlocks[i];
		builder.SetSelectedBlock(blockSet.GetBlock(inventoryBlocks[i]));
	}

    /// <summary>
    /// Serializable so each tab's enum value, label word and lock flag can be set in the inspector.
    /// </summary>
    [Serializable]
    public class StructBotonesPestanas
    {
        public BlockPestania blockPestania;
        public EnumWords word;
        public bool locked;
    }
}
