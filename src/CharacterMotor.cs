using System;
using UnityEngine;

/// <summary>
/// Moves the player through the CharacterController on the same object. CharacterInputController
/// fills the inputs every frame it runs; nothing moves while the game is paused (or loading).
/// </summary>
public class CharacterMotor : MonoBehaviour
{
    /// <summary>
    /// Raised with the distance moved, each frame the player moves.
    /// </summary>
    public static event Action<float> Movement;

    public static bool flying;

    public Vector3 inputMoveDirection;
    public bool inputJump;

    public bool inWater;

    public bool inLadder;
    public BlockDirection ladderBlockDirection;
    public bool jumpedOffLadder;
    /// <summary>
    /// Upward speed given once when the player leaves a ladder without jumping, so it gets over the
    /// top edge.
    /// </summary>
    public float ladderPush;

    const float walkSpeed = 5f;
    const float jumpSpeed = 8f;
    const float gravity = 20f;
    const float maxFallSpeed = 20f;
    const float flySpeed = 5f;
    const float climbSpeed = 3f;
    const float swimSpeed = 3f;
    const float waterSinkSpeed = 1f;

    CharacterController controller;
    float velocidadY;

    void Awake()
    {
        controller = GetComponent<CharacterController>();
    }

    void Update()
    {
        if (GameStateManager.manager.IsPause)
        {
            return;
        }
        float dt = Time.deltaTime;
        Vector3 move = new Vector3(inputMoveDirection.x, 0, inputMoveDirection.z) * walkSpeed;

        if (flying)
        {
            velocidadY = 0;
            if (CharacterInputController.jumpButtonPressed)
            {
                velocidadY = flySpeed;
            }
            else if (CharacterInputController.goDownButtonPressed)
            {
                velocidadY = -flySpeed;
            }
        }
        else if (inLadder)
        {
            // Walking toward the block the ladder hangs on climbs, walking away goes down; the
            // walk along that axis is spent on climbing, so the player stays on the ladder.
            Vector3 haciaPared = Direccion(ladderBlockDirection);
            float avance = Vector3.Dot(move, haciaPared);
            move -= haciaPared * avance;
            velocidadY = avance / walkSpeed * climbSpeed;
            if (inputJump)
            {
                velocidadY = jumpSpeed;
                jumpedOffLadder = true;
            }
        }
        else if (inWater)
        {
            move *= 0.5f;
            velocidadY -= gravity * 0.25f * dt;
            if (velocidadY < -waterSinkSpeed)
            {
                velocidadY = -waterSinkSpeed;
            }
            if (inputJump)
            {
                velocidadY = swimSpeed;
            }
        }
        else
        {
            if (controller.isGrounded && velocidadY < 0)
            {
                velocidadY = 0;
            }
            if (controller.isGrounded && inputJump)
            {
                velocidadY = jumpSpeed;
            }
            if (ladderPush > 0)
            {
                velocidadY = ladderPush;
                ladderPush = 0;
            }
            velocidadY -= gravity * dt;
            if (velocidadY < -maxFallSpeed)
            {
                velocidadY = -maxFallSpeed;
            }
        }

        Vector3 antes = transform.position;
        controller.Move((move + Vector3.up * velocidadY) * dt);
        float distancia = (transform.position - antes).magnitude;
        // Standing on the ground still moves by float noise.
        if (distancia > 0.001f && Movement != null)
        {
            Movement(distancia);
        }
    }

    static Vector3 Direccion(BlockDirection direction)
    {
        switch (direction)
        {
            case BlockDirection.X_PLUS: return Vector3.right;
            case BlockDirection.X_MINUS: return Vector3.left;
            case BlockDirection.Z_PLUS: return Vector3.forward;
            case BlockDirection.Z_MINUS: return Vector3.back;
        }
        return Vector3.zero;
    }
}
