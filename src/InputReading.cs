/*
 * Turns keyboard input into map editor state each frame: it flips editor modes, moves or resizes
 * the selection box held by SelectionRendering, and tracks which toolbar (left, blocks or right)
 * has focus and which tool is picked on the left and right bars. Start caches MapEditor and
 * SelectionRendering from this same GameObject, so both components must be on it before the first
 * Update. Update first closes the import or export window once the left tool has moved off it,
 * then reads keys only while the game is not paused.
 */
using UnityEngine;

public class InputReading : MonoBehaviour
{
	MapEditor mapEditor;
	SelectionRendering selectionRendering;

	public int toolBarLeftFocus;
	public int toolBarRightFocus;

	public int focus;

	public bool moveSelectionMode;

	// Use this for initialization
	void Start ()
	{
		mapEditor = GetComponent<MapEditor>();
		selectionRendering = GetComponent<SelectionRendering>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Leaving the import tool or the export tool closes its window
		// and hands input back to the game.
		if (toolBarLeftFocus != (int)MapEditor.ToolBarLeftTools.import)
		{
			if (mapEditor.showImportGUI)
			{
				mapEditor.showImportGUI = false;
				mapEditor.InputToGame();
			}
		}
		if (toolBarLeftFocus != (int)MapEditor.ToolBarLeftTools.export)
		{
			if (mapEditor.showExportGUI)
			{
				mapEditor.showExportGUI = false;
				mapEditor.InputToGame();
			}
		}

		// The window closing above still runs while paused; only key reading stops.
		if (!GameStateManager.manager.IsPause)
		{
			ReadAllInput();
		}
	}

	/// <summary>
	/// Mode and bar keys use GetKeyDown, so each press acts once, but the digit keys for tool
	/// choice use GetKey and reassign every frame while held.
	/// </summary>
	private void ReadAllInput()
	{	

		//Cambiar modo. (Seleccionar al interior de una area o solamente el borde)
		if (Input.GetKeyDown(KeyCode.T))
		{
			mapEditor.externalSelectionMode = !mapEditor.externalSelectionMode;
			if (mapEditor.externalSelectionMode)
			{
				mapEditor.legendText = "Modo de seleccion: Externa";
			}
			else
			{
				mapEditor.legendText = "Modo de seleccion: Interna";
			}
			mapEditor.legendTime = 2.0f;
		}

		#region Reading toolbars and focus
		
		// Q, R and Tab form one else-if chain, so only one of them counts per frame; Q and R give
		// a bar focus only when the toggle makes it visible.
		if (Input.GetKeyDown(KeyCode.Q))
		{
			mapEditor.showToolBarLeft = !mapEditor.showToolBarLeft;
			if (mapEditor.showToolBarLeft)
				focus = (int)MapEditor.ToolBar.left;
		}
		else if (Input.GetKeyDown(KeyCode.R))
		{
			mapEditor.showToolBarRight = !mapEditor.showToolBarRight;
			if (mapEditor.showToolBarRight)
				focus = (int)MapEditor.ToolBar.right;
		}
		else if (Input.GetKeyDown(KeyCode.Tab))
		{
			// Tab may push focus past the right bar; the wrap logic below brings it back to the left one.
			focus ++;
		}

		if (Input.GetKeyDown(KeyCode.M))
		{
			moveSelectionMode = !moveSelectionMode;
			if (moveSelectionMode)
			{
				mapEditor.legendText = "Modo mover selección";
			}
			else
			{
				mapEditor.legendText = "Modo tamaño selección";
			}
			mapEditor.legendTime = 2.0f;
		}

		if (Input.GetKeyDown(KeyCode.X))
		{
			mapEditor.currentCoordenate = 0;
			mapEditor.legendText = "X selected";
			mapEditor.legendTime = 2.0f;
		}
		if (Input.GetKeyDown(KeyCode.Y))
		{
			mapEditor.currentCoordenate = 1;
			mapEditor.legendText = "Y selected";
			mapEditor.legendTime = 2.0f;
		}
		if (Input.GetKeyDown(KeyCode.Z))
		{
			mapEditor.currentCoordenate = 2;
			mapEditor.legendText = "Z selected";
			mapEditor.legendTime = 2.0f;
		}
		if (Input.GetKeyDown(KeyCode.I))
		{
			Vector3i selectionIncrement = Vector3i.zero;
			switch (mapEditor.currentCoordenate)
			{
				case 0:
					selectionIncrement.x = -1;
					break;

				case 1:
					selectionIncrement.y = -1;
					break;

				case 2:
					selectionIncrement.z = -1;
					break;
			}
			if (moveSelectionMode)
			{
				selectionRendering.selectionPos += selectionIncrement;
			}
			else
			{
				selectionRendering.selectionSize += selectionIncrement;
			}
			mapEditor.showSelectionData();
		}
		if (Input.GetKeyDown(KeyCode.O))
		{
			Vector3i selectionIncrement = Vector3i.zero;
			switch (mapEditor.currentCoordenate)
			{
				case 0:
					selectionIncrement.x = 1;
					break;
					
				case 1:
					selectionIncrement.y = 1;
					break;
					
				case 2:
					selectionIncrement.z = 1;
					break;
			}
			if (moveSelectionMode)
			{
				selectionRendering.selectionPos += selectionIncrement;
			}
			else
			{
				selectionRendering.selectionSize += selectionIncrement;
			}
			mapEditor.showSelectionData();
		}

		if (Input.GetKeyDown(KeyCode.Minus))
		{
			// Start found MapEditor with GetComponent, so this destroys the GameObject that
			// carries this component too, which ends all input reading.
			Destroy(mapEditor.gameObject);
		}

		if (Input.GetKeyDown(KeyCode.C))
		{
			selectionRendering.baseSelectionOnChunk = !selectionRendering.baseSelectionOnChunk;
			if (selectionRendering.baseSelectionOnChunk)
			{
				mapEditor.legendText = "Modo chunk";
			}
			else
			{
				mapEditor.legendText = "Modo no chunk";
			}
			mapEditor.legendTime = 2.0f;
		}
		// V toggles the import window only while the import tool is chosen; closing it hands input
		// back to the game.
		if (toolBarLeftFocus == (int)MapEditor.ToolBarLeftTools.import)
		{
			if (Input.GetKeyDown (KeyCode.V))
			{
				mapEditor.showImportGUI = !mapEditor.showImportGUI;
				if (!mapEditor.showImportGUI)
				{
					mapEditor.InputToGame();
				}
			}
		}

		if (Input.GetKeyDown(KeyCode.H))
		{
			mapEditor.showHelp = !mapEditor.showHelp;
		}

		#endregion

		#region Interacting between toolbars

		// Skips hidden toolbars. The wrap check is repeated because skipping the right bar can
		// push focus past it, and skipping the left bar can land on the blocks bar, which is
		// never skipped.
		if (focus == (int)MapEditor.ToolBar.left && !mapEditor.showToolBarLeft)
			focus++;
		if (focus > (int)MapEditor.ToolBar.right)
			focus = (int)MapEditor.ToolBar.left;
		if (focus == (int)MapEditor.ToolBar.right && !mapEditor.showToolBarRight)
			focus++;
		if (focus > (int)MapEditor.ToolBar.right)
			focus = (int)MapEditor.ToolBar.left;

		// unableBlocksBar is static on MapEditor, so it is set on the type rather than on one
		// editor; it is true whenever focus is on any bar other than blocks.
		if (focus != (int)MapEditor.ToolBar.blocks)
		{
			MapEditor.unableBlocksBar = true;
		}
		else
		{
			MapEditor.unableBlocksBar = false;
		}
		#endregion

		#region toolBarsTools

		if (focus == (int)MapEditor.ToolBar.left)
		{
			// before lets import data be read only on the frame the left bar switches to import,
			// not on every frame the key is held.
			int before = toolBarLeftFocus;

			if (Input.GetKey (KeyCode.Alpha1))
				toolBarLeftFocus = 0;
			if (Input.GetKey (KeyCode.Alpha2))
				toolBarLeftFocus = 1;
			if (Input.GetKey (KeyCode.Alpha3))
				toolBarLeftFocus = 2;
			if (Input.GetKey (KeyCode.Alpha4))
				toolBarLeftFocus = 3;
			if (Input.GetKey (KeyCode.Alpha5))
				toolBarLeftFocus = 4;

			// Clamps to the icon count; for example, with three icons, pressing 5 sets 4, which is
			// then cut to 2.
			if (toolBarLeftFocus >= mapEditor.toolBarLeftIcons.Length)
				toolBarLeftFocus = mapEditor.toolBarLeftIcons.Length - 1;
			
			if (toolBarLeftFocus == (int)MapEditor.ToolBarLeftTools.import)
			{
				if (before != toolBarLeftFocus)
				{
					mapEditor.ReadImportData();
				}
			}
		}

		if (focus == (int)MapEditor.ToolBar.right)
		{
			int before = toolBarRightFocus;

			if (Input.GetKey (KeyCode.Alpha1))
				toolBarRightFocus = 0;
			if (Input.GetKey (KeyCode.Alpha2))
				toolBarRightFocus = 1;
			if (Input.GetKey (KeyCode.Alpha3))
				toolBarRightFocus = 2;
			if (Input.GetKey (KeyCode.Alpha4))
				toolBarRightFocus = 3;
			if (Input.GetKey (KeyCode.Alpha5))
				toolBarRightFocus = 4;
			if (Input.GetKey (KeyCode.Alpha6))
				toolBarRightFocus = 5;
			if (Input.GetKey (KeyCode.Alpha7))
				toolBarRightFocus = 6;
			if (Input.GetKey (KeyCode.Alpha8))
				toolBarRightFocus = 7;
			if (Input.GetKey (KeyCode.Alpha9))
				toolBarRightFocus = 8;

			// This comparison runs before the clamp below, so it sees the raw digit value.
			if (before != toolBarRightFocus)
			{
				selectionRendering.UpdateSelectionSize();
			}
		
			// The right bar's range comes from the number of ToolBarRightTools names rather than
			// from an icon array.
			if (toolBarRightFocus >= System.Enum.GetNames(typeof(MapEditor.ToolBarRightTools)).Length)
				toolBarRightFocus = System.Enum.GetNames(typeof(MapEditor.ToolBarRightTools)).Length - 1;
		}

		#endregion
	}
}
