/*
 * Each frame this finds the targeted block by raycasting from the screen centre, or from the touch
 * pad's click position, stores it in selectedBlockPos, and then computes the selection box origin
 * in mapEditor.selectionInitPoint. The origin comes from one of three modes: import size,
 * chunk-aligned, or relative to where the player faces. The finished box is drawn as four closed
 * rectangles on child LineRenderers. Block centres are integer coordinates, so box corners sit 0.5
 * off them. UpdateSelectionSize is public and sets selectionSize from the right toolbar.
 */
using UnityEngine;

/** 
  * Script that draws over the faces the player is look at. (used to draw the selection cube) 
**/
public class SelectionRendering : MonoBehaviour {

	// Model script
	private MapEditor mapEditor;
	private InputReading inputReading;
	private Camera sceneCamera;
	/// <summary>
	/// Integer-valued block centre under the cursor, or (0,0,0) when the raycast hits nothing
	/// within 100 units.
	/// </summary>
	public Vector3 selectedBlockPos;
	public BlockDirection playerDirection = BlockDirection.X_MINUS;
	/// <summary>
	/// Size in player-relative terms: x runs across the view, y is the height, and z is the depth
	/// along the facing direction.
	/// </summary>
	public Vector3i selectionSize = new Vector3i (1, 1, 1);
	/// <summary>
	/// Player-relative offset, which UpdateSelectionInitPoint rotates into actualSelectionPos.
	/// </summary>
	public Vector3i selectionPos = Vector3i.zero;
	public bool baseSelectionOnChunk = false;
	public Vector3i importSelectionSize;
	/// <summary>
	/// World-axis size actually drawn. It is reset from selectionSize each frame and swapped on x
	/// and z when the player faces along X.
	/// </summary>
	public Vector3i actualSelectionSize;
	public Vector3i actualSelectionPos = Vector3i.zero;

	void Start () {
		mapEditor = GetComponent<MapEditor>();
		inputReading = GetComponent<InputReading>();
		sceneCamera = (Camera)FindObjectOfType(typeof(Camera));
		baseSelectionOnChunk = false;
	}
	
	void Update () {
		UpdateSelectedBlockPos ();
		// Reset before the mode runs, so chunk-based mode draws the unrotated values and only
		// player-relative mode rotates them.
		actualSelectionSize = selectionSize;
		actualSelectionPos = selectionPos;
		if ( inputReading.toolBarLeftFocus == (int)MapEditor.ToolBarLeftTools.import ) {
			UpdateSelectionInitPoint(true);
		}
		else if ( baseSelectionOnChunk ) {
			UpdateChunkBasedSelection ();
		}
		else {
			UpdateSelectionInitPoint (false);
		}
		DrawSelectionLines ();
	}
	void UpdateSelectedBlockPos () {
		// to check is we are over the player (thta means we are removing blocks) or over other block (we are adding blocks)
		bool selectOverPlayer = true;
		if ( mapEditor.externalSelectionMode ) {
			selectOverPlayer = false;
		}
		
		// which position are we reading from screen? center of screen or player
		Vector2 screenPos = new Vector2(Screen.width / 2, Screen.height / 2);
		if ( mapEditor.characterInputController.ControlesTouch ){
			screenPos = mapEditor.characterInputController.rotateTouchPad.getClickPosition();
		}
		Ray ray = sceneCamera.ScreenPointToRay (screenPos);
		RaycastHit hit;
		Vector3i actualSelected = Vector3i.zero; 
		if (Physics.Raycast (ray, out hit, 100)) {
			Vector3 raycastPoint = hit.point;
			// The hit point lies on a face plane, and RoundToInt rounds halves to even, so 2.5
			// alone gives 2 even when the hit block is at 3. Nudging along the ray first gives
			// 2.51, which rounds to 3.
			raycastPoint = raycastPoint + ray.direction * 0.01f; // do not add 0.01 in face plane, add befor transfor it to a block, could jump to next face in high heigth positions, non symetric in terms of rendering
			int xPos = Mathf.RoundToInt(raycastPoint.x);
			int yPos = Mathf.RoundToInt(raycastPoint.y);
			int zPos = Mathf.RoundToInt(raycastPoint.z);
			actualSelected = new Vector3i(xPos, yPos, zPos);
			if (!selectOverPlayer) {
				// Adds the face normal to step into the neighbouring cell, so a hit on a top face
				// with normal (0,1,0) selects the block above.
				actualSelected = actualSelected + new Vector3i(hit.normal); // face of the block we are looking at, if not removing it
			}
		}
		selectedBlockPos = new Vector3(actualSelected.x, actualSelected.y, actualSelected.z);
	}
	/// <summary>
	/// Only the matching type changes selectionSize; a type not listed here leaves the previous
	/// size in place.
	/// </summary>
	public void UpdateSelectionSize() {
		if ( inputReading.toolBarRightFocus == BlockInterface.BlockSelectionType.BLOCK ){ // Block
			selectionSize = new Vector3i(1, 1, 1);
		}
		if ( inputReading.toolBarRightFocus == BlockInterface.BlockSelectionType.CHUNKSURFACETHROUGH ){ // Chunk Surface X
			selectionSize = new Vector3i(Chunk.SIZE, 1, 1);
		}
		if ( inputReading.toolBarRightFocus == BlockInterface.BlockSelectionType.CHUNKCOLUMNSQUARETHROUGH ){ // Chunk Z
			selectionSize = new Vector3i(1, 1, Chunk.SIZE);
		}
		if ( inputReading.toolBarRightFocus == BlockInterface.BlockSelectionType.CHUNKCOLUMNSQUARE ){ // Chunk Y
			selectionSize = new Vector3i(1, Chunk.SIZE, 1);
		}
		if ( inputReading.toolBarRightFocus == BlockInterface.BlockSelectionType.CHUNKSURFACE ){ // Chunk XZ
			selectionSize = new Vector3i(Chunk.SIZE, 1, Chunk.SIZE);
		}
		if ( inputReading.toolBarRightFocus == BlockInterface.BlockSelectionType.CHUNKYSURFACE ){ // Chunk XY
			selectionSize = new Vector3i(Chunk.SIZE, Chunk.SIZE, 1);
		}
		if ( inputReading.toolBarRightFocus == BlockInterface.BlockSelectionType.CHUNKXSURFACE) { // Chunk ZY
			selectionSize = new Vector3i(1, Chunk.SIZE, Chunk.SIZE);
		}
		if ( inputReading.toolBarRightFocus == BlockInterface.BlockSelectionType.CHUNK ){ // Chunk
			selectionSize = new Vector3i(Chunk.SIZE, Chunk.SIZE, Chunk.SIZE);
		}
	}
	/// <summary>
	/// Moves the chosen axes to the low corner of the target's chunk (chunkPosition times
	/// Chunk.SIZE, minus 0.5) and leaves the other axes on the block's own low corner. With
	/// chunkPosition.x of 2, x becomes 2*Chunk.SIZE - 0.5.
	/// </summary>
	void UpdateChunkBasedSelection() {
		float x = selectedBlockPos.x - 0.5f;
		float y = selectedBlockPos.y - 0.5f;
		float z = selectedBlockPos.z - 0.5f;
		BlockInMap pos = Map.Instance.GetBlockInMap(new Vector3i((int)selectedBlockPos.x, (int)selectedBlockPos.y, (int)selectedBlockPos.z));
		if ( inputReading.toolBarRightFocus == BlockInterface.BlockSelectionType.CHUNKSURFACETHROUGH ){ // Chunk Surface X
			x = pos.chunkPosition.x * Chunk.SIZE - 0.5f;
		}
		if ( inputReading.toolBarRightFocus == BlockInterface.BlockSelectionType.CHUNKCOLUMNSQUARETHROUGH ){ // Chunk Z
			z = pos.chunkPosition.z * Chunk.SIZE - 0.5f;
		}
		if ( inputReading.toolBarRightFocus == BlockInterface.BlockSelectionType.CHUNKCOLUMNSQUARE ){ // Chunk Y
			y = pos.chunkPosition.y * Chunk.SIZE - 0.5f;
		}
		if ( inputReading.toolBarRightFocus == BlockInterface.BlockSelectionType.CHUNKSURFACE ){ // Chunk XZ
			x = pos.chunkPosition.x * Chunk.SIZE - 0.5f;
			z = pos.chunkPosition.z * Chunk.SIZE - 0.5f;
		}
		if ( inputReading.toolBarRightFocus == BlockInterface.BlockSelectionType.CHUNKYSURFACE ){ // Chunk XY
			x = pos.chunkPosition.x * Chunk.SIZE - 0.5f;
			y = pos.chunkPosition.y * Chunk.SIZE - 0.5f;
		}
		if ( inputReading.toolBarRightFocus == BlockInterface.BlockSelectionType.CHUNKXSURFACE ){ // Chunk ZY
			z = pos.chunkPosition.z * Chunk.SIZE - 0.5f;
			y = pos.chunkPosition.y * Chunk.SIZE - 0.5f;
		}
		if ( inputReading.toolBarRightFocus == BlockInterface.BlockSelectionType.CHUNK ){ // Chunk
			x = pos.chunkPosition.x * Chunk.SIZE - 0.5f;
			y = pos.chunkPosition.y * Chunk.SIZE - 0.5f;
			z = pos.chunkPosition.z * Chunk.SIZE - 0.5f;
		}
		mapEditor.selectionInitPoint = new Vector3(x, y, z);
	}
	void UpdateSelectionInitPoint(bool import) {
		// shifting initial point in 1x1x1, when selection in 1x1x1 the resulting cube is centered on selectedBlockPos
		if(import) {
			// Import mode overwrites selectionSize itself, so the imported size remains after
			// leaving import mode until UpdateSelectionSize runs again.
			selectionSize = importSelectionSize; // selection when importing
		}
		// Width and depth are clamped to at least 1; height is not clamped.
		if(selectionSize.x < 1) {
			selectionSize.x = 1;
		}
		if(selectionSize.z < 1) {
			selectionSize.z = 1;
		}
		float yAxis = this.selectedBlockPos.y - 0.5f;
		float xAxis = 0;
		float zAxis = 0;
		// Integer division keeps the box centred across the view. Width 3 gives a shift of 1, so
		// for a target at x 10 facing Z_MINUS, xAxis is 8.5 and the box spans 8.5 to 11.5.
		int xAxisShift = Mathf.FloorToInt (selectionSize.x / 2);
		playerDirection = Builder.GetDirection (-mapEditor.characterInputController.transform.forward);
		// Each branch starts the box at the target block's face and extends it by the depth along
		// one axis: toward +z for Z_MINUS, toward -z for Z_PLUS. The same branch rotates
		// selectionPos into world axes.
		if (playerDirection == BlockDirection.Z_MINUS) {
			zAxis = this.selectedBlockPos.z - 0.5f;
			xAxis = this.selectedBlockPos.x - 0.5f - xAxisShift;
			actualSelectionPos.z = selectionPos.z;
			actualSelectionPos.x = selectionPos.x;
		} else if (playerDirection == BlockDirection.Z_PLUS) {
			zAxis = this.selectedBlockPos.z + 0.5f - selectionSize.z;
			xAxis = this.selectedBlockPos.x + 0.5f - selectionSize.x + xAxisShift;
			actualSelectionPos.z = -selectionPos.z;
			actualSelectionPos.x = -selectionPos.x;
		} else if (playerDirection == BlockDirection.X_MINUS) {
			zAxis = this.selectedBlockPos.z + 0.5f - selectionSize.x + xAxisShift;
			xAxis = this.selectedBlockPos.x - 0.5f;
			actualSelectionPos.x = selectionPos.z;
			actualSelectionPos.z = -selectionPos.x;
		} else if (playerDirection == BlockDirection.X_PLUS) {
			zAxis = this.selectedBlockPos.z - 0.5f - xAxisShift;
			xAxis = this.selectedBlockPos.x + 0.5f - selectionSize.z;
			actualSelectionPos.x = -selectionPos.z;
			actualSelectionPos.z = selectionPos.x;
		}
		// When facing along X, width lies on world z and depth on world x, so the two drawn sizes
		// are swapped.
		if ( playerDirection == BlockDirection.X_MINUS || playerDirection == BlockDirection.X_PLUS ){
			actualSelectionSize.x = selectionSize.z;
			actualSelectionSize.z = selectionSize.x;
		}
		mapEditor.selectionInitPoint = new Vector3 (xAxis, yAxis, zAxis) + (Vector3)actualSelectionPos;
	}
	/// <summary>
	/// Builds four closed five-point rectangles, with the last point repeating the first. bot1 is
	/// the floor in xz and top1 is the same raised by the height; bot2 is the front face in xy and
	/// top2 is the same moved back by the depth. Together they cover all twelve box edges. The
	/// method expects a child "Selection" with Square1 to Square4, each holding a LineRenderer with
	/// at least five positions, and looks them up every frame.
	/// </summary>
	void DrawSelectionLines () {
		Vector3[] top1 = new Vector3[5];
		Vector3[] bot1 = new Vector3[5];
		Vector3[] top2 = new Vector3[5];
		Vector3[] bot2 = new Vector3[5];
		bot1[0] = mapEditor.selectionInitPoint;
		bot1[1] = new Vector3(bot1[0].x, bot1[0].y, bot1[0].z + actualSelectionSize.z);
		bot1[2] = new Vector3(bot1[1].x + actualSelectionSize.x, bot1[1].y, bot1[1].z);
		bot1[3] = new Vector3(bot1[2].x, bot1[2].y, bot1[2].z - actualSelectionSize.z);
		bot1[4] = bot1[0];
		for ( int i = 0 ; i < top1.Length ; i++ ) {
			top1[i] = bot1[i] + Vector3.up * actualSelectionSize.y;
		}
		bot2[0] = mapEditor.selectionInitPoint;
		bot2[1] = new Vector3(bot2[0].x + actualSelectionSize.x, bot2[0].y, bot2[0].z);
		bot2[2] = new Vector3(bot2[1].x, bot2[1].y + actualSelectionSize.y, bot2[1].z);
		bot2[3] = new Vector3(bot2[2].x - actualSelectionSize.x, bot2[2].y, bot2[2].z);
		bot2[4] = bot2[0];
		for ( int i = 0 ; i < top2.Length ; i++ ) {
			top2[i] = bot2[i] + Vector3.forward * actualSelectionSize.z;
		}
		GameObject selectionCanvas = transform.Find("Selection").gameObject;
		GameObject canvas = selectionCanvas.transform.Find("Square1").gameObject;
		LineRenderer lr = canvas.GetComponentInChildren<LineRenderer>();
		for ( int i = 0 ; i < top1.Length ; i++ ) {
			lr.SetPosition(i, top1[i]);
		}
		canvas = selectionCanvas.transform.Find("Square2").gameObject;
		lr = canvas.GetComponentInChildren<LineRenderer>();
		for ( int i = 0 ; i < bot1.Length ; i++ ) {
			lr.SetPosition(i, bot1[i]);
		}
		canvas = selectionCanvas.transform.Find("Square3").gameObject;
		lr = canvas.GetComponentInChildren<LineRenderer>();
		for ( int i = 0 ; i < bot1.Length ; i++ ) {
			lr.SetPosition(i, top2[i]);
		}
		canvas = selectionCanvas.transform.Find("Square4").gameObject;
		lr = canvas.GetComponentInChildren<LineRenderer>();
		for ( int i = 0 ; i < bot1.Length ; i++ ) {
			lr.SetPosition(i, bot2[i]);
		}
	}
}
