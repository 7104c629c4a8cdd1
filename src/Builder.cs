/*
 * Handles the player's block editing: it casts a ray from the camera to find the targeted cell,
 * places and digs blocks in the shared Map, fires TNT and prefab touch actions, and keeps play
 * statistics. touchBlock, Dig and putBlock all find their target through GetCursor and
 * GetAnchorage. They prefer an anchored item in the adjacent cell when the pointer aims at the
 * face it hangs from. Placement must pass ItemConditions and areaClear, and digging also clears
 * anchored neighbours and may refill the cell with water. Per-world counts go to PlayerPrefs at
 * once, while lifetime totals and play time stay in memory until EnviarLeaderboards writes them to
 * data.bin and the leaderboards on pause.
 */
using UnityEngine;
using System;
using System.IO;

public class Builder : MonoBehaviour {

    [Serializable]
    class Data {
        const int FileMarker = 0x42444154;

        public int put;
        public int dig;
        public long time;

        public static Data Load(string path) {
            if (File.Exists(path))
            {
                using (BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open)))
                {
                    // The record is 4 bytes of marker + 4 put + 4 dig + 8 time = 20 bytes. A
                    // shorter file or a different marker returns null, and Awake then falls back
                    // to the legacy PlayerPrefs keys.
                    if (reader.BaseStream.Length < 20 || reader.ReadInt32() != FileMarker)
                        return null;
                    Data data = new Data();
                    data.put = reader.ReadInt32();
                    data.dig = reader.ReadInt32();
                    data.time = reader.ReadInt64();
                    return data;
                }
            }
            return null;
        }
        public static void Save(string path, Data data) {
            // File.Create truncates any existing file, so each save replaces the whole record.
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(FileMarker);
                writer.Write(data.put);
                writer.Write(data.dig);
                writer.Write(data.time);
            }
        }
    }

    /// <summary>
    /// Raised after a block has been placed or dug and the map recomputed.
    /// </summary>
    public event Action PutBlock;
    public event Action RemoveBlock;
    public event BlockSelection SelectBlock;

    #region Variables

    BlockSet blockSet;

    Camera myCam;

    public Block selectedBlock;

    TNTExplosions tntExplosions;

    /// <summary>
    /// The put and dig counts are per selected world and are written to PlayerPrefs on every
    /// change. The total counters span all worlds and are saved only through data.bin.
    /// </summary>
    private int putBlockCount;
    private int digBlockCount;
    private int totalPutBlockCount;
    private int totalDigBlockCount;

    /// <summary>
    /// Set in Awake, so the last Builder to wake is the one other code reaches.
    /// </summary>
    public static Builder Instance;

    public AudioClip digClip;
    public AudioClip putBlockClip;

    #endregion

    /// <summary>
    /// Start of the current unsaved play interval. EnviarLeaderboards adds its elapsed time to
    /// timePlayed.
    /// </summary>
    private System.DateTime startPlaying;
    private long timePlayed;
  
	void Awake () {

		Instance = this;

		myCam = transform.GetComponentInChildren<Camera> ();
		tntExplosions = GetComponent<TNTExplosions> ();
        // Requires Map.Instance to be set before this Awake runs.
        blockSet = Map.Instance.GetBlockSet();
        putBlockCount = PlayerPrefs.GetInt("w" + MainMenu.selectedWorld + "putBlock", 0);
        digBlockCount = PlayerPrefs.GetInt("w" + MainMenu.selectedWorld + "digBlock", 0);

        // data.bin takes priority. The legacy PlayerPrefs totals are read only when the file is
        // missing or fails the length and marker check.
        Data pdata = Data.Load(Application.persistentDataPath + "/data.bin");
        if (pdata != null) {
            totalPutBlockCount = pdata.put;
            totalDigBlockCount = pdata.dig;
            timePlayed = pdata.time;
        }
        else {
           
            totalPutBlockCount = PlayerPrefs.GetInt("totalPutBlock", 0);
            totalDigBlockCount = PlayerPrefs.GetInt("totalDigBlock", 0);
            if (!long.TryParse(PlayerPrefs.GetString("timeplayed", "0"), out this.timePlayed))
                this.timePlayed = 0;
            System.DateTime date = new System.DateTime(2017, 2, 10);
            Debug.Log(timePlayed+"    "+((System.DateTime.Now - date).TotalDays * 3 * 60 * 60 * 1000));
            // A stored time greater than one hour of play per day elapsed since a fixed reference
            // day is treated as invalid, and all three totals reset to zero.
            if (this.timePlayed > (System.DateTime.Now - date).TotalDays * 60 * 60 * 1000) {
                this.timePlayed = 0;
                this.totalDigBlockCount = 0;
                this.totalPutBlockCount = 0;
            }
            // Legacy keys are removed once read and written to data.bin, so the next launch
            // depends only on data.bin.
            Data.Save(Application.persistentDataPath + "/data.bin", new Data { put = totalPutBlockCount, dig = totalDigBlockCount, time = timePlayed });
            PlayerPrefs.DeleteKey("totalPutBlock");
            PlayerPrefs.DeleteKey("totalDigBlock");
            PlayerPrefs.DeleteKey("timeplayed");

        }
        // Play time is counted from this point of startup.
        startPlaying = System.DateTime.Now;
    }
    
    /// <summary>
    /// Saves totals when the game pauses. OnResume restarts the interval so paused time is not
    /// counted.
    /// </summary>
    void OnPause()
    {
        EnviarLeaderboards();
    }


    void OnResume()
    {
        startPlaying = System.DateTime.Now;
    }

    void OnApplicationPause(bool pause)
    {
        // Acts only while a game is in progress, so suspending the app from a menu neither saves
        // nor restarts timing.
        if (GameStateManager.manager != null)
        {
            if (GameStateManager.manager.IsPlaying)
            {
                //pause
                if (pause)
                {
                    EnviarLeaderboards();
                }
                else
                {
                    startPlaying = System.DateTime.Now;
                }
            }
        }
    }

    /// <summary>
    /// Submits lifetime totals to the leaderboards and saves them with the play time to data.bin.
    /// </summary>
    void EnviarLeaderboards() {
        Debug.Log("EnviarLeaderboards");


        GameSetup.EnviarLeaderboard(GameSetup.LEADERBOARD_PUT_BLOCKS, totalPutBlockCount);
        GameSetup.EnviarLeaderboard(GameSetup.LEADERBOARD_REMOVED_BLOCKS, totalDigBlockCount);
        // Adding the elapsed interval and then resetting startPlaying stops repeated calls from
        // counting the same time twice. For example, 90 s since the last reset adds 90000 ms.
        timePlayed += (long)(System.DateTime.Now - startPlaying).TotalMilliseconds;
        startPlaying = System.DateTime.Now;
        GameSetup.EnviarLeaderboard(GameSetup.LEADERBOARD_TIME_PLAYED, timePlayed);
        Data data = new Data();
        data.put = totalPutBlockCount;
        data.dig = totalDigBlockCount;
        data.time = timePlayed;
        Data.Save(Application.persistentDataPath + "/data.bin",data);
    }

    /// <summary>
    /// The Lamp-to-Switch swap applies only to the block held in hand. SelectBlock subscribers
    /// still receive the block that was passed in.
    /// </summary>
    public void SetSelectedBlock (Block block)
    {

        selectedBlock = block;
        if(selectedBlock.GetBlockType() == EnumBlocks.Lamp && Map.lampWithoutSwitch) {
            selectedBlock = blockSet.GetBlock(EnumBlocks.Switch);
        }
        if (this.SelectBlock != null) {
            SelectBlock(block);
        }
        InventoryGUI.Instance.CambiarObjetoMano(selectedBlock);
    }
    /// <summary>
    /// Looks the block up by its enum value in the shared block set.
    /// </summary>
    public void SetSelectedBlock (EnumBlocks blockIndex) {
        Block block= blockSet.GetBlock(blockIndex);
        SetSelectedBlock(block);
    }

    public Block GetSelectedBlock()
    {
        return selectedBlock;
    }

    public void touchBlock(Vector3 mousePosition)
    {
        // Checks the adjacent cell first. If it holds an anchored block whose stored direction
        // matches the anchorage for the aimed face, that block is the target; otherwise the target
        // is the hit cell.
        Vector3i? point = GetCursor(false, mousePosition);
        if (point == null) return;
        BlockData blockData = Map.Instance.GetBlock(point.Value);

        bool anchored = blockData.block == null ? false : blockData.block.IsAnchored();
        BlockDirection anchorage = GetAnchorage(mousePosition, blockData.block);
        
        if (blockData.block == null || !anchored || anchorage != blockData.GetDirection())
        {
            point = GetCursor(true, mousePosition);
            blockData = Map.Instance.GetBlock(point.Value);
        }


        // With a fuse selected, only TNT reacts and the explosion starts at the hit cell. Touching
        // any other block with a fuse does nothing.
        if (selectedBlock.GetBlockType() == EnumBlocks.Fuse) {
            if (blockData.block.GetBlockType() == EnumBlocks.TNT) {
                point = GetCursor(true, mousePosition);
                tntExplosions.StartExplosion(point.Value);
            }
        }
        else if (blockData.block is PrefabBlock && blockData.associatedObject.GetComponent<Prefab>().hasActionOnTouch()) {
            blockData.associatedObject.GetComponent<Prefab>().OnTouch();
        }
        else if (!MapEditor.lockDigAndPut) {
            putBlock(mousePosition);
        }
        
        
    }

    public void Dig(Vector3 mousePosition){
        // Digging targets the hit cell. It switches to an adjacent anchored item by the same rule
        // as touchBlock.
        Vector3i? point = GetCursor(true, mousePosition);
        if (point == null) return;
        Dig(point.Value, mousePosition);
    }

    public void Dig(Vector3i pos, Vector3 mousePosition){
        
        BlockInMap blockInMap = Map.Instance.GetBlockInMap(pos);
        BlockData blockWithin = Map.Instance.GetBlock(pos);

        // Empty cells and Notpass blocks are left in place and are not counted.
        if (blockWithin.IsEmpty() || blockWithin.block.GetBlockType() == EnumBlocks.Notpass) {
            //no cave nada o es indestructible
        }
        else {
            Vector3i? anchoragepoint = GetCursor(false, mousePosition);
            if(anchoragepoint != null) {
                BlockData blockanchored = Map.Instance.GetBlock(anchoragepoint.Value);
                if(!blockanchored.IsEmpty() && blockanchored.block.IsAnchored() && GetAnchorage(mousePosition, blockanchored.block) == blockanchored.GetDirection()) {
                    blockInMap = Map.Instance.GetBlockInMap(anchoragepoint.Value);
                    blockWithin = Map.Instance.GetBlock(anchoragepoint.Value);
                    pos = anchoragepoint.Value;
                }
            }

            if (!blockWithin.IsEmpty()){
                blockWithin.DestroyBlock(true, pos, true);
                // Anchored neighbours are cleared only when the removed block is solid.
                if (blockWithin.IsSolid()) {
                    DestroyAllAnchoredItems(true, pos);
                }
                digBlockCount++;
                PlayerPrefs.SetInt("w" + MainMenu.selectedWorld + "digBlock", digBlockCount);
                // The test is more than 999, so the achievement unlocks on the 1000th dig and is
                // requested again on every later dig.
                if (digBlockCount > 999) {
                    GameSetup.DesbloquearLogro(GameSetup.LOGRO_REMOVE_1000_BLOCK);
                }
                totalDigBlockCount++;
                BlockData block;


                block = new BlockData();
                // The emptied cell becomes water if any of its four side neighbours or the cell
                // above holds fluid. Fluid below has no effect.
                if (IsWaterAround(blockInMap)) {
                    block = new BlockData(blockSet.GetBlock(EnumBlocks.Water));
                }

                Map.Instance.SetBlockAndRecompute(block, pos);

                SfxPlayer.Instance.PlaySfx(digClip);

                if (this.RemoveBlock != null)
                    this.RemoveBlock();
            }
        }
    }

	public void putBlock (Vector3 mousePosition) {
        // Mouse-targeted form. The zero position is ignored because fromPosition is false.
        putBlock(mousePosition,false,Vector3i.zero);
    }

    public void putBlock (Vector3 mousePosition, bool fromPosition, Vector3i worldPosition) {

        // With fromPosition the block goes to the worldPosition given; otherwise it goes into the
        // cell in front of the hit face.
        Vector3i? point = GetCursor(false, mousePosition);

        Block blockExtra = null;

        if (point != null || fromPosition) {

            if (!fromPosition) {
                worldPosition = point.Value;
            }


            bool canPut = true;

            // True when the target cell does not overlap the player; IsNotOccupied holds the
            // thresholds.
            bool noOccupied = IsNotOccupied(worldPosition, transform.position);

            BlockData surroundingBlock = Map.Instance.GetBlock(worldPosition);


            // With nothing selected, the method returns before any counter or map change.
            if (selectedBlock == null){
                return;
            }

            // Each check can only clear canPut, so every rule is evaluated and any single failure
            // blocks placement.
            if (!noOccupied && !selectedBlock.IsOccupiable()){
                canPut = false;
            }

            if(!ItemConditions(mousePosition, point, selectedBlock)) {
                canPut = false;
            }
            // A block already in the target cell blocks placement if it is a prefab, if it is
            // fluid and a prefab is being placed, or if it is not occupiable. An empty cell
            // passes.
            if(surroundingBlock.block != null) {
                if(surroundingBlock.block is PrefabBlock) {
                    canPut = false;
                }
                else if(surroundingBlock.IsFluid() && selectedBlock is PrefabBlock) {
                    canPut = false;
                }
                else if (!surroundingBlock.block.IsOccupiable()) {
                    canPut = false;
                }

            }

            // From here on surroundingBlock is the cell below the target.
            surroundingBlock = Map.Instance.GetBlock(worldPosition + Vector3i.down);

            //puting a prism over an other prism or the normal block
            if(surroundingBlock.block != null && surroundingBlock.block is PrismBlock) {
                if(selectedBlock is PrismBlock) {
                    if (surroundingBlock.block.GetBlockType() == selectedBlock.GetBlockType()) {
                        worldPosition += Vector3i.down;
                        PrismBlock toPut = (PrismBlock)selectedBlock;
                        selectedBlock = blockSet.GetBlock(toPut.GetAssociatedBlock());
                        blockExtra = toPut;
                    }
                    else {
                        canPut = false;
                    }
                }
                else {
                    canPut = false;
                }
            }


            if (canPut) {

                putBlockCount++;
                PlayerPrefs.SetInt("w"+MainMenu.selectedWorld +"putBlock", putBlockCount);
                if (putBlockCount > 999) {
                    GameSetup.DesbloquearLogro(GameSetup.LOGRO_PUT_1000_BLOCK);
                }
                totalPutBlockCount++;
                BlockDirection direction;
                // Anchored blocks take the direction of the aimed face; other blocks face opposite
                // the holder's forward, that is, toward the player.
                if (selectedBlock.IsAnchored()) {
                    direction = GetAnchorage(mousePosition);
                }
                else {
                    direction = GetDirection(-transform.forward);
                }

                MapEditor.debugArray[0] = direction.ToString();
                BlockData block = new BlockData(selectedBlock, worldPosition, direction);
                // The chunk location is read here so the save check runs for the chunk that holds
                // the new block.
                BlockInMap place = Map.Instance.GetBlockInMap(worldPosition);
                Map.Instance.SetBlockAndRecompute(block, worldPosition);

                SfxPlayer.Instance.PlaySfx(putBlockClip);
              
                if(PutBlock != null) {
                    PutBlock();
                }
                ChunkSaver.CheckForSave(place.chunkPosition);

            }

            // Restores the prism selection that was swapped above, whether or not the block was
            // placed.
            if(blockExtra != null) {
                selectedBlock = blockExtra;
            }
        }


    }

    /// <summary>
    /// Uses the held block, so its type decides whether the direction is mirrored.
    /// </summary>
    public BlockDirection GetAnchorage(Vector3 mousePosition) {
        return GetAnchorage(mousePosition, selectedBlock);
    }

    /// <summary>
    /// Compares the adjacent cell (first) with the hit cell (second) in world coordinates to find
    /// the aimed face. Aiming at the +X face of a block at x=4 gives posX1=5 and posX2=4, so the
    /// result is X_PLUS normally and X_MINUS for the mirrored types.
    /// </summary>
    public BlockDirection GetAnchorage(Vector3 mousePosition, Block block) {
        Vector3i? firstPoint = GetCursor(false, mousePosition);
        Vector3i? secondPoint = GetCursor(true, mousePosition);

        BlockInMap firstB = Map.Instance.GetBlockInMap(firstPoint.Value);
        BlockInMap secondB = Map.Instance.GetBlockInMap(secondPoint.Value);

        int posX1, posY1, posZ1, posX2, posY2, posZ2;

        posX1 = firstB.chunkPosition.x * Chunk.SIZE + firstB.localPosition.x;
        posY1 = firstB.chunkPosition.y * Chunk.SIZE + firstB.localPosition.y;
        posZ1 = firstB.chunkPosition.z * Chunk.SIZE + firstB.localPosition.z;

        posX2 = secondB.chunkPosition.x * Chunk.SIZE + secondB.localPosition.x;
        posY2 = secondB.chunkPosition.y * Chunk.SIZE + secondB.localPosition.y;
        posZ2 = secondB.chunkPosition.z * Chunk.SIZE + secondB.localPosition.z;

        bool invertAnchorage = false;

        if(block != null) {
            // Ladders, lights, switches, lamps and cross blocks use the mirrored direction.
            if (block.GetBlockType() == EnumBlocks.Ladder ||
                block.GetBlockType() == EnumBlocks.Light ||
                block.GetBlockType() == EnumBlocks.Switch ||
                block.GetBlockType() == EnumBlocks.Lamp ||
                block is CrossBlock) {
                invertAnchorage = true;
            }
        }
        
        // Axes are tested in the order X, Z, Y. If no coordinate differs, the Y branch still
        // returns Y_PLUS, or Y_MINUS when mirrored.
        if (invertAnchorage) {
            if (posX1 != posX2) {
                if (posX1 < posX2) {
                    return BlockDirection.X_PLUS;
                }
                else {
                    return BlockDirection.X_MINUS;
                }
            }
            else if (posZ1 != posZ2) {
                if (posZ1 < posZ2) {
                    return BlockDirection.Z_PLUS;
                }
                else {
                    return BlockDirection.Z_MINUS;
                }
            }
            else {
                if (posY1 < posY2) {
                    return BlockDirection.Y_PLUS;
                }
                else {
                    return BlockDirection.Y_MINUS;
                }
            }
        }
        else {
            if (posX1 != posX2)
            {
                if (posX1 < posX2)
                {
                    return BlockDirection.X_MINUS;
                }
                else
                {
                    return BlockDirection.X_PLUS;
                }
            }
            else if (posZ1 != posZ2)
            {
                if (posZ1 < posZ2)
                {
                    return BlockDirection.Z_MINUS;
                }
                else
                {
                    return BlockDirection.Z_PLUS;
                }
            }
            else
            {
                if (posY1 < posY2)
                {
                    return BlockDirection.Y_MINUS;
                }
                else
                {
                    return BlockDirection.Y_PLUS;
                }
            }
        }

        
    }

    /// <summary>
    /// Checks all six neighbours. Each offset is paired with the direction an item there must carry
    /// to hang from this block; for example, the left neighbour counts only if its direction is
    /// X_PLUS.
    /// </summary>
    public void DestroyAllAnchoredItems(bool save, Vector3i coreBlockPos) {
        DestroyAnchoredItem(save, coreBlockPos, Vector3i.left, BlockDirection.X_PLUS);
        DestroyAnchoredItem(save, coreBlockPos, Vector3i.right, BlockDirection.X_MINUS);
        DestroyAnchoredItem(save, coreBlockPos, Vector3i.back, BlockDirection.Z_PLUS);
        DestroyAnchoredItem(save, coreBlockPos, Vector3i.forward, BlockDirection.Z_MINUS);
        DestroyAnchoredItem(save, coreBlockPos, Vector3i.up, BlockDirection.Y_MINUS);
        DestroyAnchoredItem(save, coreBlockPos, Vector3i.down, BlockDirection.Y_PLUS);

    }

    //Necessary blocks wich are attached on other blocks and have to be destroyed if that block is being destroyed too
    void DestroyAnchoredItem(bool save, Vector3i blockPos, Vector3i anchoredItemPosDif, BlockDirection anchorDirection) {
     
        BlockData blockAnchored = Map.Instance.GetNextBlock(blockPos, anchoredItemPosDif);
        if (!blockAnchored.IsEmpty()) {
            Block aBlock = blockAnchored.block;
            if (aBlock.IsAnchored() && blockAnchored.GetDirection() == anchorDirection) {
                blockAnchored.DestroyBlock(save, blockPos + anchoredItemPosDif, true);
                Map.Instance.SetBlock(new BlockData(), blockPos + anchoredItemPosDif);
            }
            // Doors directly above are removed whatever their anchoring. This covers any type
            // whose name starts with Door, plus FenceDoor.
            if(blockAnchored.block.GetBlockType().ToString().Length > 3 && blockAnchored.block.GetBlockType().ToString().Substring(0,4) == "Door" || blockAnchored.block.GetBlockType() == EnumBlocks.FenceDoor) {
                if(anchoredItemPosDif == Vector3i.up) {
                    blockAnchored.DestroyBlock(save, blockPos + anchoredItemPosDif, true);
                    Map.Instance.SetBlock(new BlockData(), blockPos + anchoredItemPosDif);
                }
            }

        }

    }

    Vector3i? GetCursor(bool furthest) {
        // Uses the live mouse position instead of one passed in.
        return GetCursor(furthest, Input.mousePosition);
    }

    Vector3i? GetCursor (bool furthest, Vector3 mousePosition) {

        // The ray reaches at most 10 units. The hit point is pushed 0.01 along the ray so that
        // rounding lands inside the struck block. With furthest false, the face normal is added to
        // step into the adjacent cell. Example: a hit at (3.5,2.2,7.0) looking along +X becomes
        // (3.51,…), which rounds to (4,2,7); a normal of (-1,0,0) then gives (3,2,7).
        Ray ray = myCam.ScreenPointToRay(mousePosition);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, 10f)) {

            Vector3 hitPos = hit.point;
            hitPos += ray.direction * 0.01f;

            int x = Mathf.RoundToInt(hitPos.x);
            int y = Mathf.RoundToInt(hitPos.y);
            int z = Mathf.RoundToInt(hitPos.z);
            
            Vector3i point = new Vector3i(x, y, z);

            if (!furthest) {
                point += new Vector3i(hit.normal);
            }

            return point;
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Only the horizontal components count; z wins ties and a zero component gives the plus side.
    /// Example: (0.3,0,-0.8) has |z|&gt;|x| and z&lt;0, so it gives Z_MINUS; (0,0,0) gives Z_PLUS.
    /// </summary>
    public static BlockDirection GetDirection(Vector3 dir) {

        if (Mathf.Abs(dir.z) >= Mathf.Abs(dir.x)) {
            if (dir.z >= 0) {
                return BlockDirection.Z_PLUS;
            }
            else {
                return BlockDirection.Z_MINUS;
            }
        }
        else {
            if (dir.x >= 0) {
                return BlockDirection.X_PLUS;
            }
            else {
                return BlockDirection.X_MINUS;
            }
        }
    }

    private bool ItemConditions(Vector3 mousePosition, Vector3i? point, Block selectedBlock) {

        // The direction computed here is used only by the prefab area check.
        BlockDirection direction;

        if (selectedBlock.IsAnchored()) {
            direction = GetAnchorage(mousePosition);
        }
        else {
            direction = GetDirection(-transform.forward);
        }

        // Cross blocks may only be placed on a top face, ladders and switches only on side faces,
        // and lights on any face except the one giving Y_PLUS.
        if (selectedBlock is CrossBlock) {
            if (GetAnchorage(mousePosition) != BlockDirection.Y_MINUS) {
                return false;
            }
            
        }

        if (selectedBlock.GetBlockType() == EnumBlocks.Ladder) {
            if(GetAnchorage(mousePosition) == BlockDirection.Y_MINUS || GetAnchorage(mousePosition) == BlockDirection.Y_PLUS) {
                return false;
            }
        }

        if (selectedBlock.GetBlockType() == EnumBlocks.Light) {
            if (GetAnchorage(mousePosition) == BlockDirection.Y_PLUS){
                return false;
            }
        }

        if (selectedBlock.GetBlockType() == EnumBlocks.Switch) {
            if (GetAnchorage(mousePosition) == BlockDirection.Y_PLUS || GetAnchorage(mousePosition) == BlockDirection.Y_MINUS){
                return false;
            }
        }

        // Doors are refused whenever the target cell overlaps the player.
        if (selectedBlock.GetBlockType() == EnumBlocks.Door) {
            bool noOccupied = IsNotOccupied(point.Value , transform.position);
            if (!noOccupied) {
                return false;
            }
        }

        if (selectedBlock.GetBlockType() == EnumBlocks.GrowingTree) {
            BlockData bottomBlock = Map.Instance.GetBlock(point.Value + Vector3i.down);
            if (bottomBlock.block == null) {
                return false;
            }
            // A growing tree needs a block underneath whose type is Grass or has the enum value 0.
            if ((int)bottomBlock.block.GetBlockType() != 0 && bottomBlock.block.GetBlockType() != EnumBlocks.Grass) {
                return false;
            }
        }

        if (selectedBlock is PrefabBlock) {
            PrefabBlock prefab = (PrefabBlock)selectedBlock;
            if (!areaClear(point,selectedBlock,direction, prefab.GetReferencing())) {
                return false;
            }


        }

        return true;
    }

    public bool areaClear(Vector3i? point, Block selectedBlock, BlockDirection direction, byte prefabReferencing) {
        PrefabBlock prefab = (PrefabBlock)selectedBlock;
        // Asks PrefabDecoration for the cells the prefab would cover, laid out for the player's
        // facing. Each cell must be empty, and cells on the supporting edge must be backed by a
        // solid block.
        Vector3i prefabSize = new Vector3i(prefab.GetSizeX(), prefab.GetSizeY(), prefab.GetSizeZ());
        Vector3i[] toPositions = new Vector3i[0]; 

        if (prefab.GetReferencing() == 1) {//axis-alligned
            toPositions = PrefabDecoration.GetExtensionsPositions(GetDirection(-transform.forward),prefabSize, true);
        }
        else {//allig-to-camera
            toPositions = PrefabDecoration.GetExtensionsPositions(GetDirection(-transform.forward),prefabSize);
        }
        
        
        for(int x = 0; x < toPositions.Length; x++) { //clear area
            BlockData checkData = Map.Instance.GetBlock(point.Value + toPositions[x]);
            if (!checkData.IsEmpty()) {
                return false;
            }
            bool checkExtend = false;
            Vector3i direValidation = Vector3i.zero;

            //validate next to support block
            if(prefabReferencing == 0  && toPositions[x].y == 0) {
                checkExtend = true;
                direValidation = Vector3i.down;
            }

            // Referencing 1 hangs on a wall: cells at offset 0 along the facing axis need a solid
            // block behind them. For example, facing X_PLUS checks one step left. A vertical
            // facing fails at once.
            if(prefabReferencing == 1) {
                if(direction == BlockDirection.X_MINUS || direction == BlockDirection.X_PLUS) {
                    if(toPositions[x].x == 0) {
                        checkExtend = true;
                    }
                    if(direction == BlockDirection.X_PLUS) {
                        direValidation = Vector3i.left;
                    }
                    if (direction == BlockDirection.X_MINUS) {
                        direValidation = Vector3i.right;
                    }
                }
                else if(direction == BlockDirection.Z_MINUS || direction == BlockDirection.Z_PLUS) {
                    if (toPositions[x].z == 0) {
                        checkExtend = true;
                    }
                    if (direction == BlockDirection.Z_PLUS) {
                        direValidation = Vector3i.back;
                    }
                    if (direction == BlockDirection.Z_MINUS) {
                        direValidation = Vector3i.forward;
                    }
                }
                else {
                    return false;
                }
            }

            if (checkExtend) {
                BlockData aroundBlock = Map.Instance.GetBlock(point.Value + toPositions[x] + direValidation);
                if (!aroundBlock.IsSolid()) {
                    return false;
                }
            }
            
            
            
        }
        return true;
    }

    public bool IsWaterAround(BlockInMap blockInMap) {
        // Checks five neighbours but not the one below, and returns true if any of them is fluid.
        bool waterAround = false;
        BlockData block;

        block = Map.Instance.GetNextBlock(blockInMap, Vector3i.left);
        if (block.IsFluid()) {
            waterAround = true;
        }

        block = Map.Instance.GetNextBlock(blockInMap, Vector3i.right);
        if (block.IsFluid()) {
            waterAround = true;
        }

        block = Map.Instance.GetNextBlock(blockInMap, Vector3i.forward);
        if (block.IsFluid()) {
            waterAround = true;
        }

        block = Map.Instance.GetNextBlock(blockInMap, Vector3i.back);
        if (block.IsFluid()) {
            waterAround = true;
        }

        block = Map.Instance.GetNextBlock(blockInMap, Vector3i.up);
        if (block.IsFluid()) {
            waterAround = true;
        }

        return waterAround;
    }

    private bool IsNotOccupied(Vector3i blockPos, Vector3 charPos) {
        // The cell counts as free when the player is more than 0.92 away in x or z, or more than
        // 1.42 away in y. Example: block (5,1,5) and player (5.5,1,3.9) give dz=1.1, which is over
        // 0.92, so the cell is free.
        return (Mathf.Abs(blockPos.x - charPos.x) > 0.92f || Mathf.Abs(blockPos.y - charPos.y) > 1.42f || Mathf.Abs(blockPos.z - charPos.z) > 0.92f);
    }

    private bool blockIsWater(BlockData block) {
        // Same result as IsFluid.
        if(block.IsFluid()){
            return true;
        }
        else {
            return false;
        }
    }

    public static string GetPositionString (BlockInMap blockInMap) {
        // The default is the relative form: chunk coordinates, then local ones, as "cx,cy,cz |
        // lx,ly,lz".
        return GetPositionString(blockInMap, false);
    }

    public static string GetPositionString (BlockInMap blockInMap, bool absolute) {

        if (absolute) {

            // The absolute form asks Map for world coordinates and returns "x,y,z".
            Vector3i worldPosition = Map.Instance.GetWorldPosition(blockInMap);

            string wx = worldPosition.x.ToString();
            string wy = worldPosition.y.ToString();
            string wz = worldPosition.z.ToString();

            return wx + ',' + wy + ',' + wz;

        }
        else {

            string cx = blockInMap.chunkPosition.x.ToString();
            string cy = blockInMap.chunkPosition.y.ToString();
            string cz = blockInMap.chunkPosition.z.ToString();

            string lx = blockInMap.localPosition.x.ToString();
            string ly = blockInMap.localPosition.y.ToString();
            string lz = blockInMap.localPosition.z.ToString();

            return cx + ',' + cy + ',' + cz + " | " + lx + ',' + ly + ',' + lz;
            
        }

        

    }
}
