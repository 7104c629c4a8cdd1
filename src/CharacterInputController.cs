/*
 * Turns player input into character movement and world actions every frame. Awake publishes static
 * references and puts the game into the load state. Update then either waits in UpdateLoad until
 * every world-loading flag is set, or runs UpdateRunning. UpdateRunning reads the touch joystick
 * and pads or the keyboard and mouse, feeds CharacterMotor, and handles bed teleports with a fade,
 * the underwater overlay, ladder contact, a double tap that toggles flying, tapping to build and
 * holding to dig. Much of the state is static and shared with other classes, such as state,
 * bedAction, relocateAction, fadingTime and the flying legend fields.
 */
using System;
using UnityEngine;

public partial class CharacterInputController : MonoBehaviour {

    /// <summary>
    /// Awake forces this to true, so any Inspector value is overwritten.
    /// </summary>
    public bool ControlesTouch;
	CharacterMotor motor;
	Builder builder;

	/// <summary>
	/// This is the dig repeat timer. It is held at 1 while not digging, so the first held frame
	/// digs at once.
	/// </summary>
	float buildingTime;

	public Vector3 charInitPos;

	/// <summary>
	/// This is the joystick offset from center, scaled by the max speeds. It is reset to 0 each
	/// running frame.
	/// </summary>
	float direccionX;
	float direccionY;
		
	public float forwardMaxSpeed;
	public float sidestepMaxSpeed;
	public float backwardMaxSpeed;

	public Camera camara;

	public GameObject gui;

	public MostrarImagen joystickPunto;
	/// <summary>
	/// This is the knob position on the 300-unit pad, with 150 as its center.
	/// </summary>
	float joystickX;
	float joystickY;
	
	public TouchScroll joystickPad;
	public TouchScroll jumpPad;
	
	/// <summary>
	/// This is the local-space move input, later rotated by the character's rotation.
	/// </summary>
	public static Vector3 directionVector;
	
	public TouchScroll rotateTouchPad;
	
	public Transform cameraPivot;
	public static Transform charTransform;
	public static Camera charCamera;
	public static string savePath;
	public static Vector2 rotationSpeed;
	
	public static bool jumpButtonPressed;
	public static bool goDownButtonPressed;
	
	public enum GameState : byte
	{
		running,
		pause,
		load
	}
	/// <summary>
	/// Awake switches this to load, so the running initial value only matters before Awake runs.
	/// </summary>
	public static GameState state = GameState.running;
	
	public GameObject planoBajoAgua;
	public GameObject planoFadeOut;

	public GameObject RightArm;
	
	bool excavando;
	
	/// <summary>
	/// jumpPressed and jumpReleased, with lastJump, track the jump button across frames to detect a
	/// double tap.
	/// </summary>
	bool jumpPressed;
	bool jumpReleased;
	
	public static bool bedAction;
	public static bool relocateAction;
	
	/// <summary>
	/// This counts down in UpdateRunning. A pending bed action waits until it reaches 0.
	/// </summary>
	public static float fadingTime = 0;
	
	public event Action Jump;
	
	/// <summary>
	/// Seconds since the jump button was first released, reset once it reaches 0.5.
	/// </summary>
	float lastJump;
	
	public static Vector3i bedWorldPos;
	
	//FlyMessages
	public static float flyingLegendTime = 0.0f;
	/// <summary>
	/// GUI shows this text while flyingLegendTime is positive.
	/// </summary>
	public static EnumWords flyingLegendText;

    public Texture circulo;
    public Texture blackSquare;
    public Texture jump;
    public Texture fly;
    public Texture progressTexture;

    public static CharacterInputController Instance;

    public event Action StartFlying;
    public event Action StopFlying;

    /// <summary>
    /// This holds seconds since resume or since input was last blocked. Build taps count only once
    /// it passes 0.5.
    /// </summary>
    float tiempoReactivar;
    
    /// <summary>
    /// Only a paused game goes back to running, and a loading game stays loading. The timer reset
    /// ignores build taps for the next half second.
    /// </summary>
    void OnResume()
    {
        if (state == GameState.pause)
        {
            state = GameState.running;
        }
        tiempoReactivar = 0;
        camara.GetComponent<MouseLook>().enabled = true;
        GetComponent<MouseLook>().enabled = true;
    }
    
    /// <summary>
    /// Only a running game is paused, but mouse look is turned off in any state.
    /// </summary>
    void OnPause()
    {
        if (state == GameState.running)
        {
            state = GameState.pause;
        }
        camara.GetComponent<MouseLook>().enabled = false;
        GetComponent<MouseLook>().enabled = false;
    }

    private void Awake()
	{
        Instance = this;
		charTransform = transform;
        charCamera = camara;
        ControlesTouch = true;
        InventoryGUI.controlesTouch = ControlesTouch;
        MouseLook.controlesTouch = ControlesTouch;
        // The Mira object must exist and be active here, because GameObject.Find skips inactive
        // objects and a null result throws.
        GameObject.Find("Mira").SetActive(!ControlesTouch);
		motor = GetComponent<CharacterMotor>();
		savePath = MainMenu.savePath;
		builder = GetComponent<Builder>();
		charInitPos = Vector3.zero;
        // This holds gameplay until UpdateLoad sees the world is ready.
        state = GameState.load;
		excavando = false;

        tiempoJugando = 0;
	} 

    /// <summary>
    /// This counts only time spent running. The two flags make each play-time achievement unlock
    /// once per instance.
    /// </summary>
    float tiempoJugando;
    bool tiempoJugando10min;
    bool tiempoJugando30min;

    void Update()
    {
        // This grows in every state, including load.
        tiempoReactivar += Time.deltaTime;
        if (state == GameState.load)
        {
            // Mouse look is disabled every loading frame so the camera can't turn before the world
            // exists.
            camara.GetComponent<MouseLook>().enabled = false;
            GetComponent<MouseLook>().enabled = false;
            UpdateLoad();
        }
        if (state == GameState.running)
        {
            UpdateRunning();
            tiempoJugando += Time.deltaTime;
            CalculoLuzPersonaje();
            // A character that falls below y -10 is lifted back above its column.
            if (transform.position.y < -10)
            {
                Relocate();
            }
            // 600 s is 10 minutes and 1800 s is 30 minutes of running time.
            if (!tiempoJugando10min && tiempoJugando >= 600f)
            {
                tiempoJugando10min = true;
                GameSetup.DesbloquearLogro(GameSetup.LOGRO_PLAY_10_MINUTOS);
            }
            if (!tiempoJugando30min && tiempoJugando >= 1800f)
            {
                tiempoJugando30min = true;
                GameSetup.DesbloquearLogro(GameSetup.LOGRO_PLAY_30_MINUTOS);
            }
        }
	}

	void UpdateLoad()
	{   
		// All four flags must be set. After the switch to running, this method no longer runs.
		if (TerrainGenerator.noiseSaved && WorldGenerator.worldComplete && MapVersionTransform.Complete && TerrainGenerator.finishSaveLoadWorld)
		{
			
			state = GameState.running;
			gui.SetActive(true);
            if (CharacterMotor.flying)
            {
                // A saved flying state is shown on the jump pad with the fly icon.
                jumpPad.gameObject.GetComponent<MostrarImagen>().imagen = fly;
            }
			GameStateManager.manager.IsPause = false;
            Analitycs.CargoMapa();

		}
   
    }


    void UpdateRunning()
    {   

        if (flyingLegendTime > 0.0f)
        {
            flyingLegendTime -= Time.deltaTime;
        }
        
        // Clearing input first means that frames where panels block input leave the character with
        // no move command.
        motor.inputMoveDirection = Vector3.zero;
        // This uses the body check at foot level, not the camera check.
        motor.inWater = IsInWater(false);

        
        joystickX = 150f;
        joystickY = 150f;
        
        direccionX = 0;
        direccionY = 0;
        
        if (fadingTime > 0)
        {
            fadingTime -= Time.deltaTime;
            planoFadeOut.SetActive(true);
			// The fade goes from clear to black as fadingTime falls. Color.Lerp clamps t, so 0.25
			// left gives 75% black and any value above 1 stays clear.
			planoFadeOut.GetComponent<MeshRenderer>().material.SetColor("_Color", Color.Lerp(new Color(0,0,0,0),Color.black,(1-fadingTime)));
        }

        // The teleport happens only if both blocks above the bed are empty. The daytime change and
        // flag reset happen either way.
        if (bedAction && fadingTime <= 0)
        {
            
            BlockData blockabove1 = Map.Instance.GetBlock(bedWorldPos + Vector3i.up);
            BlockData blockabove2 = Map.Instance.GetBlock(bedWorldPos + Vector3i.up + Vector3i.up);
            
            if (blockabove1.IsEmpty() && blockabove2.IsEmpty())
            {
                transform.position = (Vector3)bedWorldPos + new Vector3(0f, 1f, 0f);
            }
            
            TOD.HacerDeDia();
            bedAction = false;

            planoFadeOut.SetActive(false);
        }

        if (relocateAction)
        {
            Relocate();
        }
        
        // GetKey fires every frame a key is held. Keys 1 to 4 select slots 0 to 3.
        if (!MapEditor.unableBlocksBar)
        {
            if (Input.GetKey(KeyCode.Alpha1))
            {
                InventoryGUI.Instance.ChangeObject(0);
            }
            if (Input.GetKey(KeyCode.Alpha2))
            {
                InventoryGUI.Instance.ChangeObject(1);
            }
            if (Input.GetKey(KeyCode.Alpha3))
            {
                InventoryGUI.Instance.ChangeObject(2);
            }
            if (Input.GetKey(KeyCode.Alpha4))
            {
                InventoryGUI.Instance.ChangeObject(3);
            }
        }   
        if (Input.GetKeyDown(KeyCode.Plus))
        {
            MapEditor.Show();
        }
    
        // Input is read only while no inventory, help, screenshot or editor pause is up. Otherwise
        // mouse look is off and the build-tap timer resets.
        if (!InventoryGUI.showInventory && !HelpGUI.showHelp && !ScreenShotGUI.Instance.enabled && !MapEditor.pausePlayer)
        {

            GetComponent<MouseLook>().enabled = true;
            camara.GetComponent<MouseLook>().enabled = true;
            

            if (joystickPad.getPressed())
            {
                ExpandNoTouchZone();

                var temp = joystickPad.getPositionRedimecionada();
                float x = temp.x;
                float y = temp.y;

                // Only the upper side is clamped. At x 225 with sidestepMaxSpeed 2, direccionX is
                // 75 / 75 = 1, and at x 300 it reaches sidestepMaxSpeed.
                if (x > 300) x = 300;
                if (y > 300) y = 300;
                direccionX = (x - 150f) / (150f / sidestepMaxSpeed);
                joystickX = x;
                direccionY = (y - 150f) / (150f / forwardMaxSpeed);
                joystickY = y;
            }
            else
            {
                RestrictNoTouchZone();
            }
            
            joystickPunto.posicion.x = joystickX - joystickPunto.posicion.width * 0.5f;
            joystickPunto.posicion.y = joystickY - joystickPunto.posicion.height * 0.5f;

            if (ControlesTouch)
            {
                directionVector = Vector3.zero;

                // The sign picks forward or backward max speed as the multiplier. direccionY was
                // already scaled by forwardMaxSpeed.
                directionVector.z = (direccionY > 0 ? forwardMaxSpeed : backwardMaxSpeed) * direccionY;
                
                directionVector.x = sidestepMaxSpeed * direccionX;

                jumpButtonPressed = jumpPad.getPressed();
                goDownButtonPressed = false;

                // While flying, pressing the lower quarter of the jump pad (y under 75) means
                // descend instead of rise.
                if (CharacterMotor.flying && jumpButtonPressed == true)
                {
                    if (jumpPad.getPositionRedimecionada().y < 75)
                    {
                        goDownButtonPressed = true;
                        jumpButtonPressed = false;
                    }
                }
            }
            else
            {
                directionVector = new Vector3(Input.GetAxis("Horizontal"),0,Input.GetAxis("Vertical"));

                // For example, the diagonal (1,0,1) has length 1.41, is clamped to 1 and stays
                // full speed at (0.71,0,0.71). Half stick 0.5 becomes 0.25.
                if (directionVector != Vector3.zero)
                {
                    // Get the length of the directon vector and then normalize it
                    // Dividing by the length is cheaper than normalizing when we already have the length anyway
                    float directionLength = directionVector.magnitude;
                    directionVector = directionVector / directionLength;
          
                    // Make sure the length is no bigger than 1
                    directionLength = Mathf.Min(1, directionLength);
          
                    // Make the input vector more sensitive towards the extremes and less sensitive in the middle
                    // This makes it easier to control slow speeds when using analog sticks
                    directionLength = directionLength * directionLength;
          
                    // Multiply the normalized direction vector by the modified length
                    directionVector = directionVector * directionLength;
                }

                jumpButtonPressed = Input.GetKey(KeyCode.Space);
                goDownButtonPressed = Input.GetKey(KeyCode.LeftShift);
            }

            // Jump is raised on every frame the button is held, not once per press.
            if (jumpButtonPressed && Jump !=null)
            {
                Jump();
            }
            // The local input is rotated into world space by the character's facing.
            motor.inputMoveDirection = transform.rotation * directionVector;
            motor.inputJump = jumpButtonPressed;
            
            // This checks the camera's own block, so the overlay shows only when the view is
            // submerged.
            if (IsInWater(true))
            {
                planoBajoAgua.SetActive(true);
            }
            else
            {
                planoBajoAgua.SetActive(false);
            }

            BlockData lcb = GetLadderCubeBelow();
            
            if (lcb.block != null && lcb.block.GetBlockType() == EnumBlocks.Ladder && !CharacterMotor.flying)
            {
                motor.inLadder = true;
                motor.ladderBlockDirection = lcb.GetDirection();
            }
            else
            {
                // Leaving a ladder without jumping off it gives the motor a push of 5.
                if (motor.inLadder)
                {
                    if (!motor.jumpedOffLadder)
                    {
                        motor.ladderPush = 5f;
                    }
                }
                
                motor.inLadder = false;
                
                motor.jumpedOffLadder = false; //not needed when not in ladder.
            }

            // The timer runs from the first release, even while the button is held again.
            if(jumpReleased)
            {
                lastJump += Time.deltaTime;
            }
            if(lastJump >= 0.5f)
            {
                jumpReleased = false;
                lastJump = 0;
            }

            // A press sets jumpPressed, and the first frame after release handles it. If an
            // earlier release was under 0.3 s before, flying toggles. For example, releases at 0 s
            // and 0.2 s toggle, but 0 s and 0.4 s do not.
            if ((jumpButtonPressed || goDownButtonPressed) && !motor.inLadder)
            {
                jumpPressed = true;
            }
            else if (!motor.inWater)
            {
                if(jumpPressed)
                {
                    if(jumpReleased && lastJump < 0.3f)
                    {
                        if(CharacterMotor.flying)
                        {
                            CharacterMotor.flying = false;
                            flyingLegendText = EnumWords.NotFlying;
                            jumpPad.gameObject.GetComponent<MostrarImagen>().imagen = jump;
                            if (StopFlying != null)
                            {
                                StopFlying();
                            }
                        }
                        else
                        {
                            CharacterMotor.flying = true;
                            jumpPad.gameObject.GetComponent<MostrarImagen>().imagen = fly;
                            flyingLegendText = EnumWords.Flying;
                            if (StartFlying != null)
                            {
                                StartFlying();
                            }
                        }
                        flyingLegendTime = 1.6f;
                    }
                    jumpReleased = true;
                    jumpPressed = false;
                }
            }
            else
            {
                CharacterMotor.flying = false;
                jumpPad.gameObject.GetComponent<MostrarImagen>().imagen = jump;
            }

            // Touch uses a tap on the rotate pad and mouse mode uses the right button, aimed at
            // screen center.
            bool touchClick = ControlesTouch ? rotateTouchPad.getClick() : Input.GetMouseButtonDown(1);
            if (touchClick && tiempoReactivar>0.5f)
            {
                var touchPosition = new Vector2(Screen.width / 2, Screen.height / 2);
                if (ControlesTouch)
                {
                    touchPosition = rotateTouchPad.getClickPosition();
                }
                builder.touchBlock(new Vector3(touchPosition.x, touchPosition.y, 0));
            }

            excavando = ControlesTouch ? rotateTouchPad.getExcavar() : Input.GetMouseButton(0);
            if (excavando)
            {
                buildingTime += Time.deltaTime;
                // While held, digs repeat every 0.7 s. The first one is immediate because
                // buildingTime enters at 1.
                if (buildingTime > 0.7f)
                {

                    var touchPosition = new Vector2(Screen.width / 2, Screen.height / 2);
                    if (ControlesTouch)
                    {
                        touchPosition = rotateTouchPad.getPosition();
                    }
                    // When locked, the timer still resets, so the dig is skipped rather than
                    // retried.
                    if (!MapEditor.lockDigAndPut)
                    {
                        builder.Dig(new Vector3(touchPosition.x, touchPosition.y, 0));
                    }
                    buildingTime = 0;
                }
            }
            else
            {
                buildingTime = 1;
            }
        }
        else
        {
            GetComponent<MouseLook>().enabled = false;
            camara.GetComponent<MouseLook>().enabled = false;
            tiempoReactivar = 0;
        }



    }
	
	// Check to see if we're in water
	bool IsInWater(bool camera)
	{	Vector3 pos,pos2,pos3;
        // The camera check uses the rounded camera position. The body check takes a point 0.4
        // above the feet and then subtracts 1.1. For example, y 5.0 becomes 5.4, then 4.3, which
        // rounds to block 4.
        if(camera)
        {
			pos3 = camara.transform.position;
			return Map.Instance.GetBlock(Mathf.RoundToInt(pos3.x), Mathf.RoundToInt(pos3.y), Mathf.RoundToInt(pos3.z)).IsFluid();
        }
        else
        {
			pos = transform.position;
			pos2 = pos + Vector3.up * 2f;
			pos3 = Vector3.Lerp(pos, pos2, 0.2f);
		return Map.Instance.GetBlock(Mathf.RoundToInt(pos3.x), Mathf.RoundToInt(pos3.y - 1.1f), Mathf.RoundToInt(pos3.z)).IsFluid();
        }
	}

    /// <summary>
    /// The 0.11 lift and the -1 pick the block under the feet. At y 4.9 that is block 4, and at y
    /// 4.38 it is block 3.
    /// </summary>
    BlockData GetLadderCubeBelow()
    {
        Vector3 pos = transform.position + new Vector3(0f, 0.11f, 0f);

        int posx = Mathf.RoundToInt(pos.x);
        int posy = Mathf.RoundToInt(pos.y);
        int posz = Mathf.RoundToInt(pos.z);

        BlockData block = Map.Instance.GetBlock(posx, posy - 1, posz);

        float distanceFromCenterX = posx - transform.position.x;
        float distanceFromCenterZ = posz - transform.position.z;
        
        if(block.block != null && block.block.GetBlockType() == EnumBlocks.Ladder)
        {
            
            // The character must be within 0.1 of the ladder's center on the axis it faces. At x
            // 3.15 beside a ladder at 3 it gets empty BlockData.
            if (block.GetDirection() == BlockDirection.X_MINUS || block.GetDirection() == BlockDirection.X_PLUS)
            {
                if (Mathf.Abs(distanceFromCenterX) > 0.1f)
                {
                    return new BlockData();
                }
            }

            if (block.GetDirection() == BlockDirection.Z_MINUS || block.GetDirection() == BlockDirection.Z_PLUS)
            {
                if (Mathf.Abs(distanceFromCenterZ) > 0.1f)
                {
                    return new BlockData(); 
                }
            }

            return block;
        }

        return new BlockData();
    }
}
