/*
 * Runs an in-game tutorial as a sequence of phases from Walk to None, each waiting for one player
 * action. SetPhase shows the hint text and arrow for a phase and subscribes one handler to an
 * event of the character input, builder or inventory GUI singletons; that handler checks the
 * current phase, unsubscribes itself and calls SetIncomingPhase. SetIncomingPhase either switches
 * at once or shows a check mark, plays a sound and sets waiting, and Update then switches phase
 * after the delay. Walk and Fly are finished by Update instead, once accumulated movement reaches
 * a distance, and OnGUI draws the hint and a skip button.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
	/// <summary>
	/// None is terminal: entering it deactivates the GameObject.
	/// </summary>
	enum TutorialPhase { Walk, Jump, Fly, PutBlock, RemoveBlock, SelectBlock, OpenInventory, SelectInventoryBlock, CloseInventory, End, None };

	public Texture checkMark;
	bool showCheckMark;
	public MostrarImagen helperArrow;
	public AudioClip successAudioClip;
	public Vector2 GamePadPosition;
	public Vector2 JumpButtonPosition;
	public Vector2 QuickInventoryPosition;
	public Vector2 InventoryBlockPosition;
	CharacterInputController charInputController;
	Builder builder;
	InventoryGUI inventoryGUI;

	/// <summary>
	/// Sum of distances reported by CharacterMotor.Movement while OnMovement is subscribed; Walk
	/// and Fly end when it reaches 3.
	/// </summary>
	float distanceMoved;
	/// <summary>
	/// While true, Update only counts the feedback delay and runs no phase checks; nextPhase holds
	/// the phase it then switches to.
	/// </summary>
	bool waiting;
	float timeElapsed;
	TutorialPhase nextPhase;
	string text;
	public GUIStyle styleText;
	public GUIStyle styleButton;
	TutorialPhase currentPhase;
	
	public void Awake()
	{
		showCheckMark = false;

		charInputController = CharacterInputController.Instance;
		builder = Builder.Instance;
		inventoryGUI = InventoryGUI.Instance;
	}

	/// <summary>
	/// Each enable restarts the tutorial from Walk with the counters cleared, since the None phase
	/// deactivates the object.
	/// </summary>
	public void OnEnable()
	{
		timeElapsed = 0;
		waiting = false;
		distanceMoved = 0;
		SetPhase(TutorialPhase.Walk);
	}

	/// <summary>
	/// Removes every handler that any phase may have added, so none fires once the tutorial is
	/// hidden, then enters None.
	/// </summary>
	public void SkipTutorial()
	{
		CharacterMotor.Movement -= OnMovement;
		charInputController.Jump -= OnJump;
		charInputController.StartFlying -= OnStartFlying;
		charInputController.StopFlying -= OnStopFlying;
		builder.PutBlock -= OnPutBlock;
		builder.RemoveBlock -= OnRemoveBlock;
		builder.SelectBlock -= OnBlockSelect;
		inventoryGUI.SelectInventoryBlock -= OnInventorySelectBlock;
		inventoryGUI.OnInventoryShow -= OnInventoryShow;
		inventoryGUI.OnInventoryHide -= OnInventoryHide;
		timeElapsed = 0;
		waiting = false;
		distanceMoved = 0;

		SetPhase(TutorialPhase.None);
	}

	public void Update()
	{
		if (waiting)
		{
			// Unscaled time keeps the delay running even when the time scale is zero.
			timeElapsed += Time.unscaledDeltaTime;
			// With timeElapsed starting at 0, the check mark shows for just over 1.5 seconds
			// before the next phase.
			if (timeElapsed > 1.5f)
			{
				timeElapsed = 0;
				waiting = false;
				SetPhase(nextPhase);
			}
			return;
		}

		switch (currentPhase)
		{
			case TutorialPhase.Walk:
				if (distanceMoved >= 3.0f)
				{
					// Unsubscribing stops the counting here; Fly resets the sum when it begins.
					CharacterMotor.Movement -= OnMovement;
					SetIncomingPhase(TutorialPhase.Jump);
				}
				break;

			case TutorialPhase.Fly:
				if (distanceMoved >= 3.0f)
				{
					CharacterMotor.Movement -= OnMovement;
					SetIncomingPhase(TutorialPhase.PutBlock);
				}
				break;
		}
	}

	/// <summary>
	/// Hides the arrow; with feedback the switch is delayed through waiting in Update, otherwise
	/// SetPhase runs immediately.
	/// </summary>
	void SetIncomingPhase(TutorialPhase phase, bool successFeedback = true)
	{
		helperArrow.gameObject.SetActive(false);

		nextPhase = phase;
		if (successFeedback)
		{
			showCheckMark = true;
			SfxPlayer.Instance.PlaySfx(successAudioClip);
			waiting = true;
		}
		else
		{
			SetPhase(nextPhase);
		}
	}

	void SetPhase(TutorialPhase phase)
	{
		// Clearing the check mark here means it shows only during the delay before a new phase.
		showCheckMark = false;
		currentPhase = phase;
		switch (phase)
		{
			case TutorialPhase.Walk:
				// Activar joystick y texto de ayuda
				helperArrow.gameObject.SetActive(true);
				MoveHelperArrow(GamePadPosition);
				text = LanguageSet.GetText(EnumWords.TutorialWalk);
				CharacterMotor.Movement += OnMovement;
				break;

			case TutorialPhase.Jump:
				// Activar botón salto y texto de ayuda
				charInputController.Jump += OnJump;
				helperArrow.gameObject.SetActive(true);
				MoveHelperArrow(JumpButtonPosition);
				text = LanguageSet.GetText(EnumWords.TutorialJump);
				break;

			case TutorialPhase.Fly:
				// Activar texto de ayuda
				helperArrow.gameObject.SetActive(true);
				text = LanguageSet.GetText(EnumWords.TutorialFly);

				// The distance from Walk is already at least 3, so it must be reset or Fly would
				// finish on the next Update.
				distanceMoved = 0;
				charInputController.StartFlying += OnStartFlying;
				charInputController.StopFlying += OnStopFlying;
				// Movement is only counted while flying; if the player is already flying,
				// subscribe now rather than waiting for StartFlying.
				if (CharacterMotor.flying)
				{
					CharacterMotor.Movement += OnMovement;
				}
				break;

			case TutorialPhase.PutBlock:
				// Activar pasos poner bloque
				charInputController.StartFlying -= OnStartFlying;
				charInputController.StopFlying -= OnStopFlying;
				builder.PutBlock += OnPutBlock;
				text = LanguageSet.GetText(EnumWords.TutorialPutBlock);
				break;

			case TutorialPhase.RemoveBlock:
				// Activar pasos remover bloque
				text = LanguageSet.GetText(EnumWords.TutorialDig);
				builder.RemoveBlock += OnRemoveBlock;
				break;

			case TutorialPhase.SelectBlock:
				// Activar pasos para seleccionar un bloque
				MoveHelperArrow(QuickInventoryPosition);
				helperArrow.gameObject.SetActive(true);
				text = LanguageSet.GetText(EnumWords.TutorialQuickSlot);
				builder.SelectBlock += OnBlockSelect;
				break;

			case TutorialPhase.OpenInventory:
				// Activar pasos para abrir inventario
				MoveHelperArrow(InventoryBlockPosition);
				helperArrow.gameObject.SetActive(true);
				text = LanguageSet.GetText(EnumWords.TutorialInventory);
				inventoryGUI.OnInventoryShow += OnInventoryShow;
				break;

			case TutorialPhase.SelectInventoryBlock:
				// Activar pasos para seleccionar un bloque en el inventario
				text = LanguageSet.GetText(EnumWords.TutorialSelectInventoryBlock);
				inventoryGUI.SelectInventoryBlock += OnInventorySelectBlock;
				break;

			case TutorialPhase.CloseInventory:
				// Activar pasos para cerrar el inventario
				text = string.Empty;
				inventoryGUI.OnInventoryHide += OnInventoryHide;
				break;

			case TutorialPhase.End:
				// Mostrar mensaje final
				text = LanguageSet.GetText(EnumWords.TutorialEndMessage);
				// Lengthens the wait: counting from -3 to above 1.5 keeps the end message up for
				// about 4.5 seconds before None.
				timeElapsed = -3;
				SetIncomingPhase(TutorialPhase.None);
				break;

			case TutorialPhase.None:
				// Desactivar tutorial	
				nextPhase = TutorialPhase.None;
				// Deactivating stops Update and OnGUI; OnEnable starts again from Walk.
				gameObject.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// Passes false, so End is entered at once without the check mark; End then supplies its own
	/// delayed feedback.
	/// </summary>
	void OnInventoryHide()
	{
		if (currentPhase == TutorialPhase.CloseInventory)
		{
			inventoryGUI.OnInventoryHide -= OnInventoryHide;
			SetIncomingPhase(TutorialPhase.End, false);
		}
	}

	void MoveHelperArrow(Vector2 destination)
	{
		helperArrow.posicion.x = destination.x;
		helperArrow.posicion.y = destination.y;
	}

	public void OnMovement(float distanceDelta)
	{
		distanceMoved += distanceDelta;
	}

	public void OnJump()
	{
		// Each handler acts only in its own phase, since the event can also fire while another
		// phase is current.
		if (currentPhase == TutorialPhase.Jump)
		{
			charInputController.Jump -= OnJump;
			SetIncomingPhase(TutorialPhase.Fly);
		}
	}

	public void OnStartFlying()
	{
		if (currentPhase == TutorialPhase.Fly)
		{
			// Movement counts only while flying in the Fly phase; OnStopFlying removes it again.
			CharacterMotor.Movement += OnMovement;
		}
	}

	public void OnStopFlying()
	{
		if (currentPhase == TutorialPhase.Fly)
		{
			CharacterMotor.Movement -= OnMovement;
		}
	}

	public void OnPutBlock()
	{
		if (currentPhase == TutorialPhase.PutBlock)
		{
			builder.PutBlock -= OnPutBlock;
			SetIncomingPhase(TutorialPhase.RemoveBlock);
		}
	}

	public void OnRemoveBlock()
	{
		if (currentPhase == TutorialPhase.RemoveBlock)
		{
			builder.RemoveBlock -= OnRemoveBlock;
			SetIncomingPhase(TutorialPhase.SelectBlock);
		}
	}

	public void OnBlockSelect(Block block)
	{
		if (currentPhase == TutorialPhase.SelectBlock)
		{
			builder.SelectBlock -= OnBlockSelect;
			SetIncomingPhase(TutorialPhase.OpenInventory);
		}
	}

	public void OnInventoryShow()
	{
		if (currentPhase == TutorialPhase.OpenInventory)
		{
			inventoryGUI.OnInventoryShow -= OnInventoryShow;
			SetIncomingPhase(TutorialPhase.SelectInventoryBlock);
		}
	}

	public void OnInventorySelectBlock(Block block)
	{
		if (currentPhase == TutorialPhase.SelectInventoryBlock)
		{
			inventoryGUI.SelectInventoryBlock -= OnInventorySelectBlock;
			SetIncomingPhase(TutorialPhase.CloseInventory);
		}
	}

	void OnGUI()
	{
		GameSetup.RedimensionarGUI();

		GUI.depth = 5;
		styleText.normal.textColor = Color.black;
		// Drawing the text in black one pixel up-left and down-right, then in white on top, gives
		// it a dark outline.
		GUI.Label(new Rect(99, 49, 800, 300), text, styleText);
		GUI.Label(new Rect(101, 51, 800, 300), text, styleText);
		styleText.normal.textColor = Color.white;
		GUI.Label(new Rect(100, 50, 800, 300), text, styleText);

		if (showCheckMark)
		{
			GUI.DrawTexture(new Rect(1, 30, 100, 100), checkMark);
		}

		// The skip button works in any phase and ends the tutorial at once.
		if (GUI.Button(new Rect(874, 0, 150, 70), LanguageSet.GetText(EnumWords.SkipHelp), styleButton))
		{
			SkipTutorial();
		}
	}
}
