/*
 * Runs an in-game block map editor. Each frame it reads a click or a long press, from the touch
 * pad or the mouse, and acts on the blocks inside the selection box kept by SelectionRendering;
 * the left toolbar slot held in InputReading decides whether that is removing, adding, copying,
 * pasting, replacing, exporting or importing. Every block change goes through ReplaceBlock, which
 * writes chunk data and queues each touched chunk in Map.chunksToSaveQueue, and a batch of changes
 * then starts Map.Instance.saveChunksInQueue. Copy, paste, export and import move positions
 * between the world selection and a reference frame facing Z_PLUS, using
 * currentPositionToReference, referencePositionToCurrent and RotateBlockDirection. Export writes a
 * text file holding a size header and one line per cell; ReadImportData must load such a file into
 * importData before Import places it. OnGUI draws the toolbars, the legend text, the export and
 * import windows and a help panel.
 */
using UnityEngine;
using System.Text;
using System.IO;
using System.Collections.Generic;

public class MapEditor : MonoBehaviour
{
	/// <summary>
	/// Values match inputReading.focus; OnGUI compares focus with them to darken every bar except
	/// the focused one, and Awake starts with focus on the left bar.
	/// </summary>
	public enum ToolBar { left = 0, blocks = 1, right = 2 }
	/// <summary>
	/// Values match inputReading.toolBarLeftFocus. ActionLeft and ActionRight switch on it, and
	/// OnGUI uses it as the row of the arrow beside the left bar's icons.
	/// </summary>
	public enum ToolBarLeftTools { copyPaste = 0, addRemove = 1, export = 2, import = 3, replace = 4 }
	/// <summary>
	/// Order matches the selectionTypes labels drawn in the right bar.
	/// </summary>
	public enum ToolBarRightTools { block = 0, column = 1, lineX = 2, lineZ = 3, layer = 4, wallX = 5, wallZ = 6, chunk = 7 }
	/// <summary>
	/// Returns the editor recorded by the latest Awake.
	/// </summary>
	public static MapEditor Instance { get { return instance; } }
	
	/// <summary>
	/// OnGUI draws each entry as a label 30 pixels below the previous one. paste, Replace, the
	/// import window and ReadImportData write status text into it.
	/// </summary>
	public static string[] debugArray = new string[10];
	public static int debugArrayInt = 0;
	public static bool unableBlocksBar = false;
	
	static MapEditor instance = null;
	/// <summary>
	/// Holds the copy created by Show, so only one editor is instantiated at a time; OnDestroy
	/// clears it so that Show can create another.
	/// </summary>
	private static GameObject prefabInstance;
	private SelectionRendering selectionRendering;
	private InputReading inputReading;
	public bool showExportGUI, showImportGUI, showHelp;
	
	private string importFileName;
	private Vector2 scrollPosition;
	/// <summary>
	/// Ends with a slash, so file names are appended directly. Export adds the typed name plus
	/// ".dat", and ReadImportData adds a name taken from the folder listing.
	/// </summary>
	private string exportPath = GameSetup.SDCardPath+"/MineBuild/exported/" ;
	private string exportFileName = string.Empty;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy. pausePlayer is set by InputToGUI while an export or
	/// import window is open and cleared by InputToGame; ActionLeft does nothing while it is set.
	/// </summary>
	public static bool lockDigAndPut;
	public static bool pausePlayer;
	public Texture toolBarLeftBG, toolBarRightBG, arrow, exportWindowBG, importWindowBG;
	public Texture[] toolBarLeftIcons;
	public bool showToolBarLeft , showToolBarRight;
	public bool externalSelectionMode;
	/// <summary>
	/// Seconds left to show legendText. Update counts it down, OnGUI draws the label while it is
	/// above zero, and most actions set it to 2.
	/// </summary>
	public float legendTime;
	public string legendText;

	/// <summary>
	/// Float corner of the selection. Each tool adds 0.5 to each component and converts the result
	/// to an integer block coordinate, so a component of 2.5 becomes 3.0 and gives block 3 both
	/// with a cast and with rounding.
	/// </summary>
	public Vector3 selectionInitPoint;
	public byte currentCoordenate;
	/// <summary>
	/// Refreshed every Update from the character's forward vector. Copy, paste, export and import
	/// read it as the facing the selection is mapped to.
	/// </summary>
	public BlockDirection currentDirection;
	/// <summary>
	/// Labels for the right bar, one per ToolBarRightTools value and in the same order.
	/// </summary>
	string[] selectionTypes = new string[]{"block", "column", "line x", "line z", "layer", "wall x", "wall z", "chunk"};	
	/// <summary>
	/// copiedDirection, copiedSelectionSize and copiedInitPoint are set by Copy and read by paste.
	/// Copy keeps no blocks, so paste reads them from the map at the moment it runs.
	/// </summary>
	private BlockDirection copiedDirection;
	private Vector3i copiedSelectionSize;
	/// <summary>
	/// Read only by Import, where it lets lines whose type gives no block be placed as well.
	/// Replace has a parameter of the same name that hides this field.
	/// </summary>
	private bool replaceAir = false;
	public Vector3i copiedInitPoint;
	/// <summary>
	/// Horizontal directions in clockwise order. One quarter turn moves one index forward, wrapping
	/// after X_MINUS back to Z_PLUS.
	/// </summary>
	BlockDirection[] directionsArray = new BlockDirection[] { BlockDirection.Z_PLUS, BlockDirection.X_PLUS, BlockDirection.Z_MINUS, BlockDirection.X_MINUS };
	private BlockData [,,] importedObjectBlocks;
	/// <summary>
	/// Lines of the chosen export file, header first. ReadImportData fills it and Import consumes
	/// it.
	/// </summary>
	private List<string> importData;
	private Builder builder;
	public CharacterInputController characterInputController;
	/// <summary>
	/// Together with newSave, keeps ReplaceBlock from enqueuing the same chunk again and again.
	/// Each batch sets newSave so its first touched chunk is considered; after that a chunk is
	/// considered only when it differs from lastModifiedChunk.
	/// </summary>
	private Vector3i lastModifiedChunk;
	private bool newSave;
	private BlockSet blockSet;
	/// <summary>
	/// Long-press state from the previous frame, used so the touch right action fires once per
	/// press instead of every frame.
	/// </summary>
	private bool lastLongPress;
		
	void Awake () 
	{
		// Needs SelectionRendering and InputReading on the same GameObject, and a Builder and a
		// CharacterInputController in the scene; the later methods use these references directly.
		selectionRendering = GetComponent<SelectionRendering>();
		inputReading = GetComponent<InputReading>();	
		instance = this;
		lockDigAndPut = true;
		Debug.Log("no se ejecuta");
		showToolBarLeft = true;
		showToolBarRight = true;
		inputReading.focus = (int)ToolBar.left;
		builder = (Builder)GameObject.FindObjectOfType(typeof(Builder));
		characterInputController = (CharacterInputController)GameObject.FindObjectOfType(typeof(CharacterInputController));
		newSave = true;
		pausePlayer = false;
	}
	
	void Start ()
	{
		// Fetched in Start, which Unity runs after Awake and before the first Update, so Replace
		// and Import have the block set ready.
		blockSet = Map.Instance.GetBlockSet();
	}

	void Update ()
	{
		// Re-applied every frame while either window is open, so the cursor stays free and
		// pausePlayer stays set until InputToGame runs.
		if(showImportGUI || showExportGUI)
			InputToGUI();
		
		//mostramos la informacion de la accion
		if(legendTime>0)
			legendTime-=Time.deltaTime;
		
		// Clicks are ignored while the inventory, help, screenshot or pause screens are showing.
		if(!InventoryGUI.showInventory && !HelpGUI.showHelp && !ScreenShotGUI.Instance.enabled && !GameStateManager.manager.IsPause){
			if(characterInputController.ControlesTouch
                ?(characterInputController.rotateTouchPad.getClick())
				:Input.GetMouseButtonDown(0)
               ){
				ActionLeft();
			}
			// With touch controls, the right action fires only on the frame the long press starts,
			// when longPress is true and lastLongPress is false. Holding the press keeps both
			// true, so the action does not repeat.
			bool longPress = characterInputController.rotateTouchPad.getExcavar();
			if(characterInputController.ControlesTouch
                ?(longPress && !lastLongPress)
               :Input.GetMouseButtonDown(1)
               ){
				ActionRight();
			}
			lastLongPress = longPress;
		}
		
		// Sampled after the actions run, so a click acts with the facing stored on the previous
		// frame.
		currentDirection = Builder.GetDirection(characterInputController.transform.forward);
	}
	
	//se llama cuando destruyen el objeto
	void OnDestroy()
	{	
		// Resets the static flags so they do not carry over once the editor is gone.
		unableBlocksBar=false;
		lockDigAndPut = false;
		prefabInstance = null;
	}
	
	void OnGUI()
	{
		GameSetup.RedimensionarGUI();
		for ( int i=0; i < debugArray.Length ; i++)
			GUI.Label(new Rect(80, 10+i*30, 800, 30), debugArray[i], StyleSet.Instance.debug);
		
		//Barra de la izquierda
		if(showToolBarLeft)
		{
			GUI.DrawTexture(new Rect(0, 0, 77, 600), toolBarLeftBG);
			int step = 60;
			int iconSize = 48;
			for(int i=0; i<toolBarLeftIcons.Length; i++)
			{
				// Rows are 60 pixels apart, starting at 10. Icons are centred with a 6-pixel
				// margin and the 12-pixel arrow with a 24-pixel one, so focus 2 puts the arrow at
				// y = 10 + 120 + 24 = 154.
				GUI.DrawTexture(new Rect(3, 10 + inputReading.toolBarLeftFocus*step + (step-12)/2, 12, 12), arrow);
				GUI.DrawTexture(new Rect(16, 10 + i*step+(step-iconSize)/2, iconSize, iconSize), toolBarLeftIcons[i]);
			}
			// An empty box drawn over the bar darkens it whenever another bar has focus.
			if(inputReading.focus!=(int)ToolBar.left)
				GUI.Box(new Rect(0, 0, 77, 600), string.Empty);
		}
		
		//Barra de la derecha
		if(showToolBarRight)
		{
			GUI.DrawTexture(new Rect(870, 0, 154, 450), toolBarRightBG);
			int step = 30;
			for(int i=0; i<selectionTypes.Length; i++)
			{
				// Right bar rows are 30 pixels apart, and the arrow sits 12 pixels into the
				// focused row.
				GUI.DrawTexture(new Rect(873, inputReading.toolBarRightFocus*step+12, 12, 12), arrow);
				GUI.Label(new Rect(888, i*step, 154, step), selectionTypes[i], StyleSet.Instance.mapEditor);
			}
			if(inputReading.focus!=(int)ToolBar.right)
				GUI.Box(new Rect(870, 0, 154, 450), string.Empty);
		}
		
		//Barra Inferior
		if(inputReading.focus!=(int)ToolBar.blocks)
			GUI.Box(new Rect(350, 510, 344, 90), string.Empty);
		
		//texto flotante (un cuadradito que aparece encima del modelo)
		if(legendTime>0)
		{
			GUIStyle textoZoom = StyleSet.Instance.textoFlotando;
			textoZoom.fontSize = 26;
			GUI.Label(new Rect(200, 30, 824, 100), legendText, textoZoom);
		}
		
		//Export Window
		if(showExportGUI)
		{
			GUI.DrawTexture(new Rect(77, 0, 793, 300), exportWindowBG);
			GUI.SetNextControlName("exportNameInput");
			GUI.Label(new Rect(400, 20, 200, 50), "Ingrese un nombre", StyleSet.Instance.textoFlotando);
			exportFileName = GUI.TextField(new Rect(400, 90, 260, 50), exportFileName, StyleSet.Instance.texto18);
			if(GUI.Button(new Rect(400, 170, 200, 50), "Exportar", StyleSet.Instance.boton))
			{
				Export();
			}
			if(exportFileName == string.Empty)
				GUI.FocusControl("exportNameInput");
		}
		
		//ImportWindow
		if(showImportGUI)
		{
			GUI.DrawTexture(new Rect(78, 0, 500, 600), importWindowBG);
			if(System.IO.Directory.Exists(exportPath))
			{
				int defaultLineHeight = 40;
				
				// The folder is listed again on every OnGUI call, so files written by Export show
				// up without reopening the window.
				string[] files = System.IO.Directory.GetFiles(exportPath);
				
				debugArray[0] = "files: " + files.Length;
				
				// Content height is one 40-pixel row per file plus 30, so the view scrolls once
				// the list grows taller than the 530-pixel viewport.
				scrollPosition = GUI.BeginScrollView(new Rect(85,30,500-14, 600-70), scrollPosition, new Rect(0,0,500-30,files.Length*defaultLineHeight+30));
				
				for(int i=0; i<files.Length; i++)
				{
					// The button label is the part after the last '/', and ReadImportData later
					// appends that name to exportPath.
					string[] pathSplit = files[i].Split('/');
					if(GUI.Button(new Rect(0, i*defaultLineHeight+5, 400, defaultLineHeight), pathSplit[pathSplit.Length-1], StyleSet.Instance.boton))
					{
						// Choosing a file closes the window and loads the file. The blocks are
						// placed later, when ActionLeft runs with the import tool and the window
						// closed.
						showImportGUI = false;
						InputToGame();
						importFileName = pathSplit[pathSplit.Length-1];
						ReadImportData();
					}
				}
				
				GUI.EndScrollView();
			}
		}
		
		// Help
		if(showHelp)
		{
			// Help rows are 30 pixels apart and start at the top of the panel.
			int step = 30;
			GUI.DrawTexture(new Rect(78, 0, 793, 550), importWindowBG);
			GUIStyle gs = StyleSet.Instance.textoFlotando;
			gs.fontSize = 16;
			gs.alignment=TextAnchor.MiddleLeft;
			
			GUI.Label(new Rect(78+6, step*0, 780, step), "Tab: Cambiar el foco entre las barras de herramientas", gs);
			GUI.Label(new Rect(78+6, step*1, 780, step), "0..9: Seleccionar herramienta o bloque", gs);
			GUI.Label(new Rect(78+6, step*2, 780, step), "Q: Mostrar ocultar barra izquierda", gs);
			GUI.Label(new Rect(78+6, step*3, 780, step), "R: Mostrar ocultar barra derecha", gs);
			GUI.Label(new Rect(78+6, step*4, 780, step), "M: Switchear entre modos mover / tamaño de seleccion", gs);
			GUI.Label(new Rect(78+6, step*5, 780, step), "I: Menos (-) Tamaño o posicion de la seleccion sobre el eje seleccionado", gs);
			GUI.Label(new Rect(78+6, step*6, 780, step), "O: Mas (+) Tamaño o posicion de la seleccion sobre el eje seleccionado", gs);
			GUI.Label(new Rect(78+6, step*7, 780, step), "X: Seleccionar X para mover o cambiar tamaño", gs);
			GUI.Label(new Rect(78+6, step*8, 780, step), "Y: Seleccionar Y para mover o cambiar tamaño", gs);
			GUI.Label(new Rect(78+6, step*9, 780, step), "Z: Seleccionar Z para mover o cambiar tamaño", gs);
			GUI.Label(new Rect(78+6, step*10, 780, step), "V: Mostrar / ocultar lista de objetos a importar", gs);
			GUI.Label(new Rect(78+6, step*11, 780, step), "   (solo cuando estoy en la herramienta importar)", gs);
		}
	}
	void ActionLeft()
	{
		// Left input does nothing unless the selected item is a Block and no window has paused the
		// player.
		if(builder.GetSelectedBlock() is Block && !pausePlayer)
		{
			switch(inputReading.toolBarLeftFocus)
			{
				// With the add/remove tool, left input removes the selection's blocks and
				// ActionRight adds them.
				case (int)ToolBarLeftTools.addRemove:
					EditBlocksBatch(true);
					break;
				case (int)ToolBarLeftTools.copyPaste:
					Copy();
					break;
				case (int)ToolBarLeftTools.export:
					showExportGUI = true;
					break;
				case (int)ToolBarLeftTools.import:
					if(!showImportGUI) //La primera vez que presiono la herramienta import
						Import();
					break;
				case( int)ToolBarLeftTools.replace:
					Replace(false);
					break;
			}
		}
	}
	void ActionRight()
	{
		// Right input has no pause check and no selected-block check; with the export or import
		// tool it does nothing.
		switch(inputReading.toolBarLeftFocus)
		{
			case (int)ToolBarLeftTools.addRemove:
				EditBlocksBatch(false);
				break;
			case (int)ToolBarLeftTools.copyPaste:
				paste(false);
				break;
			case (int)ToolBarLeftTools.replace:
				Replace(true);
				break;
		}
	}
	/// <summary>
	/// Fills or clears every cell of the box at the rounded selectionInitPoint, with size
	/// actualSelectionSize in world axes. Adding a PrefabBlock is refused with a two-second
	/// message, while removal runs whatever is selected.
	/// </summary>
	void EditBlocksBatch(bool remove)
	{
        if(remove || !(builder.GetSelectedBlock() is PrefabBlock))
        {
    		// (int) truncates toward zero, so adding 0.5 first rounds non-negative corners to the
    		// nearest block.
    		Vector3i initPoint = new Vector3i((int)(selectionInitPoint.x +0.5f), (int)(selectionInitPoint.y+0.5f), (int)(selectionInitPoint.z+0.5f));
    		
    		Vector3i assSize = new Vector3i(selectionRendering.actualSelectionSize.x, selectionRendering.actualSelectionSize.y, selectionRendering.actualSelectionSize.z);
    		newSave = true;
    		Vector3i bPos = Vector3i.zero;
    		BlockData data= new BlockData();
    		// Example: a corner of (4,0,7) and a size of (2,3,1) visit x 4..5, y 0..2 and z 7,
    		// which is six cells.
    		int maxX = initPoint.x+assSize.x;
    		int maxZ = initPoint.z+assSize.z;
    		for(int i=initPoint.x; i<maxX ; i++)
    		{
    			for(int j=initPoint.y;j<initPoint.y+assSize.y;j++)
    			{
    				for(int k=initPoint.z;k<maxZ;k++)
    				{
    					bPos = new Vector3i(i, j, k);
    					BlockDirection dir;
    					// Anchored blocks face Y_MINUS; all others face back toward the player,
    					// opposite to the character's forward.
    					if(builder.GetSelectedBlock().IsAnchored())
    						dir = BlockDirection.Y_MINUS;
    					else
                                dir = Builder.GetDirection(-characterInputController.transform.forward);	
							
							
						
    					// When removing, data keeps its default value and ReplaceBlock does not
    					// read it.
    					if(!remove)
    						data = new BlockData(builder.GetSelectedBlock(), bPos, dir);
    					ReplaceBlock(data, bPos, remove);
    				}
    			}
    		}
    		// Saving runs as a coroutine after all cells are written, and works from the chunks
    		// that ReplaceBlock queued.
    		StartCoroutine(Map.Instance.saveChunksInQueue());
        }
        else if(!remove)
        {
            legendText = "No se pueden colocar prefabs desde el Map Editor";
            legendTime = 2.0f;
        }
        
	}

	/// <summary>
	/// Records the selection's facing, its world size and its rounded corner for paste; the legend
	/// confirms the copy for two seconds.
	/// </summary>
	void Copy()
	{
		copiedDirection = currentDirection;
		copiedSelectionSize = selectionRendering.actualSelectionSize;
		copiedInitPoint = new Vector3i( Mathf.RoundToInt(selectionInitPoint.x +0.5f), Mathf.RoundToInt(selectionInitPoint.y +0.5f), Mathf.RoundToInt(selectionInitPoint.z +0.5f));
		legendText = "Selection copied";
		legendTime = 2;
	}
	
	/// <summary>
	/// With replaceAir set, air cells in the selection become inventory slot 1's block; otherwise
	/// cells holding slot 0's block become slot 1's block. If slot 1 gives null, matching cells are
	/// removed instead. Nothing happens, and no message is shown, when either block is a
	/// PrefabBlock.
	/// </summary>
	void Replace(bool replaceAir)
	{	
		Vector3i initPoint = new Vector3i( (int) Mathf.Round(selectionInitPoint.x +0.5f), (int)Mathf.Round(selectionInitPoint.y+0.5f), (int) Mathf.Round(selectionInitPoint.z+0.5f));

		Block blockToFind, blockToreplace;
		if(replaceAir){
			blockToFind = blockSet.GetBlock(EnumBlocks.Air);
			blockToreplace = blockSet.GetBlock( InventoryGUI.inventoryBlocks[1]);
		}else{
			blockToFind = blockSet.GetBlock( InventoryGUI.inventoryBlocks[0]);
			blockToreplace = blockSet.GetBlock( InventoryGUI.inventoryBlocks[1]);
		}
        if(!(blockToFind is PrefabBlock) && !(blockToreplace is PrefabBlock))
        {
    		debugArray[0] = "sip: " + selectionInitPoint.ToString();
    		debugArray[1] = "ass: " + selectionRendering.actualSelectionSize.ToString();
    				
    		newSave = true;
    		// Iterate through the selection
    		for(int i=initPoint.x; i<initPoint.x + selectionRendering.actualSelectionSize.x ; i++)
    		{
    			for(int j=initPoint.y;j < initPoint.y + selectionRendering.actualSelectionSize.y;j++)
    			{
    				for(int k=initPoint.z;k < initPoint.z + selectionRendering.actualSelectionSize.z;k++)
    				{
    					// if block equals the target block, replace it
    					if(Map.Instance.GetBlock(i,j,k).block == blockToFind)
    					{
                            if (blockToreplace == null) { // Borrar en lugar de reemplazar
                                ReplaceBlock(new BlockData(), new Vector3i(i,j,k), true);
                            } else { // Reemplazar en lugar de borrar
                                BlockData replaceBlock = new BlockData (blockToreplace, new Vector3i(i,j,k));
                                ReplaceBlock(replaceBlock,new Vector3i(i,j,k), false);
                            }
    					}
    				}
    			}
    		}
    		StartCoroutine(Map.Instance.saveChunksInQueue());
        }
    }
	
	/// <summary>
	/// Rebuilds the copied box at the current selection, turned by the change in facing between the
	/// time of Copy and now.
	/// </summary>
	void paste(bool importedObject)
	{
		// copiedSelectionSize is in world axes. When the copy was made facing along X, x and z are
		// swapped so the size can be compared with selectionSize, which Export also treats as the
		// size in the facing's frame. Example: (3,2,5) copied facing X_PLUS becomes (5,2,3).
		Vector3i realSelectionSize = copiedSelectionSize;
		if(copiedDirection == BlockDirection.X_MINUS || copiedDirection == BlockDirection.X_PLUS)
		{
			realSelectionSize.x = copiedSelectionSize.z;
			realSelectionSize.z = copiedSelectionSize.x;
		}
		
		// The sizes must match exactly; otherwise nothing is placed and the legend reports the
		// mismatch.
		if(selectionRendering.selectionSize==realSelectionSize)
		{
			newSave = true;
			for(int i=0; i < copiedSelectionSize.x; i++)
			{
				for(int j=0; j<copiedSelectionSize.y; j++)
				{
					for(int k=0; k<copiedSelectionSize.z; k++)
					{
						// Each source offset goes into the reference frame of the copy's facing
						// and back out in the current facing. Example: copied size (3,1,2) facing
						// X_PLUS, offset (2,0,0) gives reference (1,0,2), and pasting while facing
						// Z_PLUS places it at offset (1,0,2) from the rounded corner.
						Vector3i referencePoint = currentPositionToReference(i, j, k, copiedSelectionSize , copiedDirection);
						Vector3i lastPoint = referencePositionToCurrent(referencePoint.x, referencePoint.y, referencePoint.z, selectionRendering.selectionSize, currentDirection);
						Vector3i dropPoint = new Vector3i( Mathf.RoundToInt(selectionInitPoint.x +0.5f), Mathf.RoundToInt(selectionInitPoint.y +0.5f), Mathf.RoundToInt(selectionInitPoint.z +0.5f)) + lastPoint; 
						
						BlockData replaceBlock = Map.Instance.GetBlock( copiedInitPoint + new Vector3i(i,j,k) );
						// Air cells are skipped, so pasting never clears blocks already standing
						// at the destination.
						if ( replaceBlock.block != null ) 
						{	
							// Example: copied facing Z_PLUS and now facing X_PLUS is one quarter
							// turn, so a block that faced Z_PLUS is placed facing X_PLUS.
							BlockDirection transformedDirection = RotateBlockDirection(copiedDirection, replaceBlock.GetDirection(), currentDirection);
							
							replaceBlock.SetDirection(transformedDirection);

							// Prefab blocks get a fresh BlockData at dropPoint, while data keeps
							// the source; this lets the door, switch, lamp or tree state be
							// carried over to the new associatedObject.
							if(replaceBlock.block is PrefabBlock)
							{
								BlockData data = replaceBlock;
								EnumBlocks auxBlockType = data.block.GetBlockType();
								replaceBlock = new BlockData(replaceBlock.block, dropPoint, transformedDirection, false);

								// A length above 3 guarantees the four characters that Substring
								// reads, and every type whose name starts with Door takes this
								// branch.
								if(auxBlockType.ToString().Length>3 && auxBlockType.ToString().Substring(0, 4)=="Door" )
								{
									Door oldDoor = data.associatedObject.GetComponent<Door>();
									bool open = oldDoor.open;
									bool clockwiseOpen = oldDoor.IsClockwiseOpening();
									if(clockwiseOpen)
									{
										// Only a clockwise door is set, turned to the new facing;
										// any other door keeps the new object's default opening.
										replaceBlock.associatedObject.GetComponent<Door>().SetClockwiseOpening(transformedDirection);
									}
									if(open)
									{
										replaceBlock.associatedObject.GetComponent<Door>().Open();
									}
								}
								else if(auxBlockType == EnumBlocks.Switch )
								{
									// Copies the link fields unchanged from the source switch.
									Switch oldSwitch = data.associatedObject.GetComponent<Switch>();
									Switch newSwitch = replaceBlock.associatedObject.GetComponent<Switch>();
									newSwitch.complementPos = oldSwitch.complementPos;
									newSwitch.hasLamp = oldSwitch.hasLamp;
								}
								else if(auxBlockType == EnumBlocks.Lamp )
								{
									Lamp oldlamp = data.associatedObject.GetComponent<Lamp>();
									Lamp newlamp = replaceBlock.associatedObject.GetComponent<Lamp>();
                                    newlamp.on = oldlamp.on;
									if(oldlamp.hasSwitch)
									{
										newlamp.complementPos = oldlamp.complementPos;
									}
									else
									{
										// A lamp with no switch is reported through
										// Map.lampWithoutSwitch and Map.lampPosition, which holds
										// the pasted position.
										Map.lampWithoutSwitch = true;
										Map.lampPosition = dropPoint;
									}
									newlamp.FixLight();
								}
								else if(auxBlockType == EnumBlocks.GrowingTree)
								{
									GrowingTree oldTree = data.associatedObject.GetComponent<GrowingTree>();
									int oldTime = oldTree.time;
									GrowingTree newTree = replaceBlock.associatedObject.GetComponent<GrowingTree>();
									// The tree's time and its new position go to setTime together.
									newTree.setTime(oldTime, dropPoint);
								}
								
							}
							ReplaceBlock(replaceBlock, dropPoint, false);
						}
					}
				}
			}
			StartCoroutine(Map.Instance.saveChunksInQueue());
			legendText = "Pasted";
			legendTime = 2;
		}
		else
		{
			legendText = "El tamaño de las selecciones no coincide";
			legendTime = 2;
			debugArray[0] = "sr.ss: " + selectionRendering.selectionSize.ToString();
			debugArray[1] = "rss: " + realSelectionSize.ToString();
		}
	}
	
	/// <summary>
	/// Frees and shows the cursor and pauses player actions; InputToGame reverses all three.
	/// </summary>
	void InputToGUI()
	{
		pausePlayer = true;
		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;
		
	}
	
	public void InputToGame()
	{
		pausePlayer = false;
		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;
	}
	
	/// <summary>
	/// Writes the selection to exportPath plus the file name plus ".dat". The first line is
	/// selectionSize as x,y,z. After it comes one line per cell in the reference frame facing
	/// Z_PLUS, with x outermost and z innermost, which is the order Import reads.
	/// </summary>
	public void Export()
	{
		// Limpiamos parámetros en general
		showExportGUI = false;
		InputToGame();
		// An empty name becomes noname, which gives noname.dat.
		if(exportFileName == string.Empty)
			exportFileName = "noname";
		
		legendText = "Exportando";
		legendTime = 2;
		
		// Comenzamos a exportar. Generamos el stringBuilder 
		StringBuilder stringBuilder = new StringBuilder();
		// Indexed in the reference frame, so it is sized by selectionSize while the fill loop runs
		// over actualSelectionSize. When facing along X the mapping swaps x and z, so the two
		// sizes must match with x and z swapped.
		BlockData[,,] exportedObjectBlocks = new BlockData[selectionRendering.selectionSize.x,selectionRendering.selectionSize.y,selectionRendering.selectionSize.z];
		
		// Insertamos la línea de configuración en el archivo
		string exportedData = selectionRendering.selectionSize.x.ToString()+',';
		exportedData += selectionRendering.selectionSize.y.ToString()+',';
		exportedData += (selectionRendering.selectionSize.z).ToString();
		stringBuilder.AppendLine(exportedData);
		
		// Recorremos la seleccion
		Vector3i exportInitPoint = new Vector3i( Mathf.RoundToInt(selectionInitPoint.x +0.5f), Mathf.RoundToInt(selectionInitPoint.y +0.5f), Mathf.RoundToInt(selectionInitPoint.z +0.5f));
		for(int i = 0; i < selectionRendering.actualSelectionSize.x; i++)
		{
			for(int j = 0; j < selectionRendering.actualSelectionSize.y; j++)
			{
				for(int k = 0; k < selectionRendering.actualSelectionSize.z; k++)
				{
					// Primero hallamos la posición real de los bloques en cuestión. Esto puede ser relativo a distintos ejes
					// debido a las distintas direcciones de la herramienta
					Vector3i referencePoint = currentPositionToReference(i, j, k, selectionRendering.actualSelectionSize, currentDirection);
					// En exportedObjectBlocks se guardan los bloques de la manera ordenada en que serán exportados 
					exportedObjectBlocks[referencePoint.x,referencePoint.y,referencePoint.z] = Map.Instance.GetBlock( exportInitPoint + new Vector3i(i,j,k));
				}
			}
		}
		
		// Insertamos los bloques en el archivo
		Vector3i exportOrientation = selectionRendering.selectionSize;
		for(int i = 0; i < exportOrientation.x; i++)
		{
			for(int j = 0; j < exportOrientation.y; j++)
			{
				for(int k = 0; k < exportOrientation.z; k++)
				{
					
					BlockData blockToExport = exportedObjectBlocks[i, j, k];

					// Empty cells are written as Air facing Z_PLUS.
					EnumBlocks blockType = EnumBlocks.Air;
					BlockDirection blockDirection = BlockDirection.Z_PLUS;
					// Si existe el bloque exportarlo
					if(blockToExport.block != null)
					{
						blockType = blockToExport.block.GetBlockType();
						// Horizontal directions are turned from the current facing to Z_PLUS, so
						// the file describes the object as seen facing Z_PLUS; Import turns them
						// back to its own facing.
						blockDirection = RotateBlockDirection(currentDirection, blockToExport.GetDirection(), BlockDirection.Z_PLUS);

					}
						// Insertamos en el file la posición del bloque en cuestión
						exportedData = ((int)blockType) + "," + ((int) blockDirection);
					
						// Door lines add the open flag and then the clockwise flag, each written
						// as 1 or 0.
						if(blockType.ToString().Length>3 && blockType.ToString().Substring(0, 4)=="Door" )
						{
							if(blockToExport.associatedObject.GetComponent<Door>().open)
								exportedData+=",1";
							else
								exportedData+=",0";
							if(blockToExport.associatedObject.GetComponent<Door>().IsClockwiseOpening())
								exportedData+=",1";
							else
								exportedData+=",0";
						}
						else if(blockType == EnumBlocks.Switch)
						{
							Switch sw = blockToExport.associatedObject.GetComponent<Switch>();
							if(sw.hasLamp)
							{
								// A linked lamp's position is written only if it lies inside the
								// selection, stored relative to the selection origin in the
								// reference frame. Otherwise the line stays "type,direction".
								bool xCond = sw.complementPos.x>=selectionInitPoint.x && (sw.complementPos.x < selectionInitPoint.x + selectionRendering.actualSelectionSize.x);
								bool yCond = sw.complementPos.y>=selectionInitPoint.y && (sw.complementPos.y < selectionInitPoint.y + selectionRendering.actualSelectionSize.y);
								bool zCond = sw.complementPos.z>=selectionInitPoint.z && (sw.complementPos.z < selectionInitPoint.z + selectionRendering.actualSelectionSize.z);
								if (xCond && yCond && zCond)
								{
									Vector3i initPoint = new Vector3i( (int) Mathf.Round(selectionInitPoint.x +0.5f),  (int) Mathf.Round(selectionInitPoint.y +0.5f),  (int) Mathf.Round(selectionInitPoint.z +0.5f));
									// The link is made relative to the rounded corner and then
									// moved into the reference frame; Import restores it with
									// referencePositionToCurrent plus its own corner.
									Vector3i newComplementPosition = sw.complementPos - initPoint;
									Vector3i complementReferencePoint = currentPositionToReference(newComplementPosition.x,newComplementPosition.y, newComplementPosition.z, selectionRendering.actualSelectionSize, currentDirection);
									exportedData += "," + complementReferencePoint.x;
									exportedData += "," + complementReferencePoint.y;
									exportedData += "," + complementReferencePoint.z;
								}
							}
						}
						else if(blockType == EnumBlocks.Lamp)
						{
							Lamp lamp = blockToExport.associatedObject.GetComponent<Lamp>();
							if(lamp.on)
								exportedData+=",1";
							else
								exportedData+=",0";
							// Lamp lines always add the on flag. Switch coordinates follow only
							// when the switch lies inside the selection, tested the same way as
							// for switches above.
							if(lamp.hasSwitch)
							{
								bool xCond = lamp.complementPos.x>=selectionInitPoint.x && (lamp.complementPos.x < selectionInitPoint.x + selectionRendering.actualSelectionSize.x);
								bool yCond = lamp.complementPos.y>=selectionInitPoint.y && (lamp.complementPos.y < selectionInitPoint.y + selectionRendering.actualSelectionSize.y);
								bool zCond = lamp.complementPos.z>=selectionInitPoint.z && (lamp.complementPos.z < selectionInitPoint.z + selectionRendering.actualSelectionSize.z);
								if (xCond && yCond && zCond)
								{
									Vector3i initPoint = new Vector3i( (int) Mathf.Round(selectionInitPoint.x +0.5f),  (int) Mathf.Round(selectionInitPoint.y +0.5f),  (int) Mathf.Round(selectionInitPoint.z +0.5f));
									Vector3i newComplementPosition = lamp.complementPos - initPoint;
									Vector3i complementReferencePoint = currentPositionToReference(newComplementPosition.x,newComplementPosition.y, newComplementPosition.z, selectionRendering.actualSelectionSize, currentDirection);
									exportedData += "," + complementReferencePoint.x;
									exportedData += "," + complementReferencePoint.y;
									exportedData += "," + complementReferencePoint.z;
								}
							}
						}
						else if(blockType == EnumBlocks.GrowingTree)
						{
							GrowingTree tree = blockToExport.associatedObject.GetComponent<GrowingTree>();
							// The tree's time plus posInArray is stored as one number, and Import
							// passes it to setTime.
							int actualTime = tree.time + tree.posInArray;
							exportedData += "," + actualTime;
						}
						// Lo guardamos en el stringBuilder
						stringBuilder.AppendLine(exportedData);
				}
			}
		}
		
		try{
			// Only IOException is caught; DirectoryNotFoundException derives from it.
			using (StreamWriter outfile = new StreamWriter(exportPath+exportFileName + ".dat")){
                outfile.Write(stringBuilder.ToString());
			}
		}catch(System.IO.IOException e){
			Debug.Log("entro al catch: " + e.Message);
			// The error text replaces the Exportando legend, which still has its two seconds to
			// show.
			legendText = "Error al exportar: " + e.Message;
		}
	}
	
	/// <summary>
	/// Places the lines in importData at the current selection, turned from Z_PLUS to the current
	/// facing. It needs ReadImportData to have run first: loop counts come from
	/// importSelectionSize, read from the header, and positions are mapped with selectionSize.
	/// Lines are read from index 1, past the header, in Export's order, so the file must hold at
	/// least x times y times z lines after it.
	/// </summary>
	void Import()
	{		
		legendText = "Importando";
		legendTime = 2;
		
		List<string> lines = importData;
		int index = 1;
		
		Vector3i tempSelSize = selectionRendering.importSelectionSize;
		
		int maxX = tempSelSize.x, maxY = tempSelSize.y, maxZ = tempSelSize.z;
		
		newSave = true;
		
		for(int i = 0; i < maxX; i++)
		{
			for(int j = 0; j < maxY; j++)
			{
				for(int k = 0; k < maxZ; k++)
				{
					string line = lines[index++];
					if(line!=null)
					{
						string[] split = line.Split(',');
                        EnumBlocks type = (EnumBlocks) int.Parse(split[0]);

						BlockDirection blockDirection = (BlockDirection) int.Parse(split[1]) ;
                        
						// Example: facing X_PLUS with selectionSize (2,1,3), the line for
						// reference (1,0,2) lands at offset (2,0,0). The reference z becomes x,
						// and z becomes 2 - 1 - 1 = 0.
						Vector3i referencePoint = referencePositionToCurrent(i, j, k, selectionRendering.selectionSize, currentDirection);
						Vector3i dropPoint = new Vector3i(Mathf.RoundToInt(selectionInitPoint.x +0.5f), Mathf.RoundToInt(selectionInitPoint.y +0.5f), Mathf.RoundToInt(selectionInitPoint.z +0.5f)) + referencePoint;
						BlockDirection transformedDirection = RotateBlockDirection(BlockDirection.Z_PLUS, blockDirection, currentDirection);

						// Built with the same four-argument constructor that paste uses for
						// prefabs, and before the null test, so the door, switch, lamp and tree
						// branches below can reach associatedObject.
						BlockData importedBlock = new BlockData(blockSet.GetBlock(type),dropPoint , transformedDirection, false);
						// A line whose type gives no block is skipped unless replaceAir is set,
						// and the blocks already at that position stay.
						if(importedBlock.block != null || replaceAir)
						{
							importedBlock.SetDirection( transformedDirection );
							if(importedBlock.block is PrefabBlock)
							{
                               
                                if(type.ToString().Length>3 && type.ToString().Substring(0, 4)=="Door" )
								{
                                   
									// Door lines must carry both flags, at indices 2 and 3.
									bool open = split[2].Equals("1");
									bool clockwiseOpen = split[3].Equals("1");
									if(clockwiseOpen)
									{
										importedBlock.associatedObject.GetComponent<Door>().SetClockwiseOpening(transformedDirection);
									}
									if(open)
									{
										importedBlock.associatedObject.GetComponent<Door>().Open();
									}
								}
								else if(type == EnumBlocks.Switch )
								{
									// A switch line with only two fields, as written for an
									// out-of-selection link, gets no link.
									if(split.Length>2)
									{
										int complementX = int.Parse(split[2]);
										int complementY = int.Parse(split[3]);
										int complementZ = int.Parse(split[4]);
										Vector3i initPoint = new Vector3i( (int) Mathf.Round(selectionInitPoint.x +0.5f),  (int) Mathf.Round(selectionInitPoint.y +0.5f),  (int) Mathf.Round(selectionInitPoint.z +0.5f));
										Vector3i complementPosition = new Vector3i( complementX,  complementY,  complementZ);//complementPosition será el punto de mayor componente en el eje seleccionado (al estar en formato de bloque no se le suma ningun valor, pues initPoint esta en la esquina inferior izquierda, menor punto.
										Vector3i newComplementPosition = referencePositionToCurrent(complementPosition.x, complementPosition.y, complementPosition.z, selectionRendering.selectionSize, currentDirection);
										importedBlock.associatedObject.GetComponent<Switch>().complementPos = newComplementPosition + initPoint;
										importedBlock.associatedObject.GetComponent<Switch>().hasLamp = true;
									}
								}
								else if(type == EnumBlocks.Lamp )
								{
									// Index 2 is the on flag, and indices 3 to 5 hold the switch's
									// reference position when it was inside the exported
									// selection. A lamp without that position is reported through
									// Map.lampWithoutSwitch, as in paste.
									if(split.Length>2)
									{
										importedBlock.associatedObject.GetComponent<Lamp>().on = split[2].Equals("1");
										if(split.Length>3)
										{
											int complementX = int.Parse(split[3]);
											int complementY = int.Parse(split[4]);
											int complementZ = int.Parse(split[5]);
											Vector3i initPoint = new Vector3i( (int) Mathf.Round(selectionInitPoint.x +0.5f),  (int) Mathf.Round(selectionInitPoint.y +0.5f),  (int) Mathf.Round(selectionInitPoint.z +0.5f));
											Vector3i complementPosition = new Vector3i( complementX,  complementY,  complementZ);//complementPosition será el punto de mayor componente en el eje seleccionado (al estar en formato de bloque no se le suma ningun valor, pues initPoint esta en la esquina inferior izquierda, menor punto.
											Vector3i newComplementPosition = referencePositionToCurrent(complementPosition.x, complementPosition.y, complementPosition.z, selectionRendering.selectionSize, currentDirection);
											importedBlock.associatedObject.GetComponent<Lamp>().complementPos = newComplementPosition + initPoint;
										}
										else
										{
											Map.lampWithoutSwitch = true;
											Map.lampPosition = dropPoint;
										}
									}
									// FixLight runs for every imported lamp, whether or not the
									// line has extra fields.
									importedBlock.associatedObject.GetComponent<Lamp>().FixLight();
								}
								else if(type == EnumBlocks.GrowingTree)
								{
									if(split.Length>2)
									{
										int actualTime = int.Parse(split[2]);
										importedBlock.associatedObject.GetComponent<GrowingTree>().setTime(actualTime, dropPoint);
									}
								}
							}
							ReplaceBlock(importedBlock, dropPoint, false);
						}
					}
				}
			}
		}

		// Chunks touched by this import are saved after every line is placed.
		StartCoroutine(Map.Instance.saveChunksInQueue());
	}
		
	/// <summary>
	/// Loads the chosen file into importData and sets importSelectionSize from its header. With no
	/// file chosen, the first file in the folder is used. On an IOException the previous data and
	/// size are kept.
	/// </summary>
	public void ReadImportData()
	{
		List<string> lines = new List<string>();
		/// Busco el .dat en la carpeta exportados
		try
		{
			if(importFileName==null || importFileName.Length==0)
			{
				if(System.IO.Directory.Exists(exportPath) && System.IO.Directory.GetFiles(exportPath).Length > 0)
				{
					debugArray[1] = "exists true";
					string [] files = System.IO.Directory.GetFiles(exportPath);
					// Example: a path ending in /exported/house.dat gives house.dat, which is
					// joined back to exportPath below.
					string[] pathSplit = files[0].Split('/');
					importFileName = pathSplit[pathSplit.Length-1];
				}
			}
			if(importFileName!=null && importFileName.Length>0)
			{
				// The stored name is used as is, extension included; nothing is appended here,
				// unlike in Export.
				using (StreamReader sr = new StreamReader(exportPath+importFileName))
				{
	                   while (!sr.EndOfStream)
	                   {
	                       lines.Add(sr.ReadLine());
	                   }
		         }
				legendText = importFileName;
				legendTime=2;
			}
		}
		catch(System.IO.IOException)
		{
			return;
		}

		// Reached on success, and also when no file name could be found; in that case importData
		// becomes an empty list and importSelectionSize is left unchanged.
		importData = lines;
		
		if(lines.Count>0)
		{
			// The header holds three comma-separated integers, written by Export from
			// selectionSize, such as 3,2,5.
			string[] split = lines[0].Split(',');
			int x = int.Parse(split[0]), y = int.Parse(split[1]), z = int.Parse(split[2]);
			selectionRendering.importSelectionSize = new Vector3i(x, y, z);
		}
	}
	
	/// <summary>
	/// Instantiates the MapEditor prefab unless a copy made by an earlier call still exists.
	/// </summary>
	public static void Show()
	{
		if(prefabInstance==null)
		{
			prefabInstance = Instantiate( PrefabList.Load("MapEditor") );
		}
	}
	
	/// <summary>
	/// Maps a cell offset inside a selection of world size selectionSize to its position in the
	/// frame facing Z_PLUS. y never changes, and Z_PLUS, like any direction not tested, returns the
	/// input. X_PLUS gives (size.z-1-z, y, x), Z_MINUS gives (size.x-1-x, y, size.z-1-z) and
	/// X_MINUS gives (z, y, size.x-1-x). Example: size (3,1,2) facing X_PLUS maps offset (2,0,0) to
	/// (1,0,2).
	/// </summary>
	public Vector3i currentPositionToReference(int x, int y, int z, Vector3i selectionSize, BlockDirection direction)
	{
		Vector3i returnVector = new Vector3i(x, y, z);
		if(direction == BlockDirection.X_PLUS)
		{
			returnVector.z = x;
			returnVector.x = selectionSize.z-1 -z;
		}
		if(direction == BlockDirection.Z_MINUS)
		{
			returnVector.z = selectionSize.z-1 - z;
			returnVector.x = selectionSize.x-1 -x;
		}
		if(direction == BlockDirection.X_MINUS)
		{
			returnVector.z = selectionSize.x-1 -x;
			returnVector.x = z;
		}
		return returnVector;
	}
	
	/// <summary>
	/// Inverse of currentPositionToReference, except that selectionSize here is the size in the
	/// reference frame. X_PLUS gives (z, y, size.x-1-x), Z_MINUS gives (size.x-1-x, y, size.z-1-z)
	/// and X_MINUS gives (size.z-1-z, y, x). Example: reference (1,0,2) in size (2,1,3) facing
	/// X_PLUS returns (2,0,0), undoing the example above.
	/// </summary>
	public Vector3i referencePositionToCurrent(int x, int y, int z, Vector3i selectionSize, BlockDirection direction)
	{		
		Vector3i returnVector = new Vector3i(x, y, z);

	    if(direction == BlockDirection.X_PLUS)
		{
			returnVector.z = selectionSize.x-1 -x;
			returnVector.x = z;
		}
		if(direction == BlockDirection.Z_MINUS)
		{
			returnVector.z = selectionSize.z-1 - z;
			returnVector.x = selectionSize.x-1 -x;
		}
		if(direction == BlockDirection.X_MINUS)
		{
			returnVector.z = x;
			returnVector.x = selectionSize.z-1 -z;
		}
		return returnVector;
	}
	
	/// <summary>
	/// Directions are listed clockwise as seen from above: Z_PLUS, X_PLUS, Z_MINUS, X_MINUS. Any
	/// direction not in the list, such as Y_MINUS for anchored blocks, returns index 0.
	/// </summary>
	int GetDirectionIndex(BlockDirection direction)
	{
		for(int i=0; i<directionsArray.Length; i++)
		{
			if(directionsArray[i] == direction)
			{
				return i;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Rotates `blockDirection` by the quarter turns that take `sourceDirection` to
	/// `destinationDirection`. For example, going from source Z_PLUS (index 0) to destination
	/// Z_MINUS (index 2) counts 2 steps, so a block facing X_PLUS (index 1) ends up facing X_MINUS
	/// (index 3). A vertical block direction is kept as it is.
	/// </summary>
	private BlockDirection RotateBlockDirection(BlockDirection sourceDirection, BlockDirection blockDirection, BlockDirection destinationDirection)
	{
		int ci = GetDirectionIndex(destinationDirection);
		int di = GetDirectionIndex(sourceDirection);
		int steps = 0;
		// Counts quarter turns by stepping backward from the destination index until it reaches
		// the source index. Example: source X_MINUS (3) and destination Z_PLUS (0) take one step,
		// 0 to 3, so steps is 1.
		while(ci!=di)
		{
			ci--;
			steps++;
			if(ci<0)
				ci = directionsArray.Length -1;
		}
		int bi = GetDirectionIndex(blockDirection);
		// GetDirectionIndex returns 0 for unlisted directions, so a mismatch here marks a vertical
		// direction, which is returned unchanged.
		if(directionsArray[bi] != blockDirection)
			return blockDirection;
		// Wraps around: index 3 plus 2 steps gives 5, which becomes index 1.
		if(bi+steps > 3)
		{
			return directionsArray[bi + steps-4];
		}
		return directionsArray[bi + steps];
	}
	
	/// <summary>
	/// Writes or removes one block at worldPos and queues its chunk for saving. Removal destroys
	/// the current block and stores an empty BlockData at any position. Adding skips
	/// PrefabExtension blocks and positions outside Map.limites, and those skipped calls queue
	/// nothing.
	/// </summary>
	void ReplaceBlock(BlockData newBLock, Vector3i worldPos, bool remove, bool recompute=false)
	{
		bool modified = false; // Indica si el chunk de la posición worldPos se modificó.
		if(remove) // Si es remove, borrar el bloque del mapa y editar datos internos
		{
			BlockData currentBlock = Map.Instance.GetBlock(worldPos);
			currentBlock.DestroyBlock(false, worldPos, true);
			Map.Instance.SetBlock(new BlockData(), worldPos);			
			modified = true;
		}
		else // Agregar bloque. 
		if(newBLock.block.GetBlockType() != EnumBlocks.PrefabExtension &&
			worldPos.x >= Map.limites.x && worldPos.x <= Map.limites.width && 
			worldPos.z >= Map.limites.height && worldPos.z <= Map.limites.y)
		{
			if(recompute)
			{
				Map.Instance.SetBlockAndRecompute(new BlockData(), worldPos);
			}
			else
			{
				// Writes straight into the chunk's array, indexed z, y, x, instead of going
				// through Map.SetBlock.
				BlockInMap blockInMap = Map.Instance.GetBlockInMap(worldPos);
				Chunk c  = Map.Instance.GetChunkInstance(blockInMap.chunkPosition);
				c.blocks[blockInMap.localPosition.z, blockInMap.localPosition.y, blockInMap.localPosition.x] = newBLock;
			}
			modified = true;
		}
		
		if(modified)
		{
			Vector3i actualChunk = Map.Instance.GetBlockInMap(worldPos).chunkPosition;
			// Example: a batch touching chunks A, A, B, A enqueues A for the first cell because of
			// newSave, skips the second A, and enqueues B. For the last A it finds A already
			// queued, and lastModifiedChunk ends as A.
			if(newSave || actualChunk != lastModifiedChunk)
			{
				if(!Map.chunksToSaveQueue.Contains(actualChunk))
				{				
					Map.chunksToSaveQueue.Enqueue(actualChunk);

				}
				lastModifiedChunk = actualChunk;
				newSave = false;
			}
		}
	}
	
	/// <summary>
	/// Shows the selection position while InputReading is in move mode and its size otherwise, for
	/// two seconds. The values come from SelectionRendering, not from the rounded corner the tools
	/// use.
	/// </summary>
	public void showSelectionData()
	{
		if(inputReading.moveSelectionMode)
		{	//Mostramos la posicion de la pieza si esta insertada o la posicion seleccionada si esta seleccionando
    		legendText = "Position: ";			
				legendText+= "X:" + selectionRendering.selectionPos.x.ToString();
				legendText+= " Y:" + selectionRendering.selectionPos.y.ToString();
				legendText+= " Z:" + selectionRendering.selectionPos.z.ToString();

		}
		else
		{	//Mostramos tamaño de la pieza
    		legendText = "Size: ";			
				legendText+= "X:" + selectionRendering.selectionSize.x.ToString();
				legendText+= " Y:" + selectionRendering.selectionSize.y.ToString();
				legendText+= " Z:" + selectionRendering.selectionSize.z.ToString();
		}			
		legendTime = 2;
	}
}
