/*
 * Picks one of four facings for a UnitSpriteAnimation from the Rigidbody2D velocity on every
 * physics step. It keeps the last clear velocity, so a unit that stops keeps its facing, and it
 * changes the sprite flags only when the facing changes.
 */
using UnityEngine;
using System;

public class UnitSpriteDirector : MonoBehaviour
{
    private enum Direction
    {
        DownLeft,
        DownRight,
        UpRight,
        UpLeft
    }

    [SerializeField]
    private UnitSpriteAnimation unitSprite;

    private Direction direction;

    [NonSerialized]
    public Vector3 directionVector;

    //-------------------------------------------------------------------------
    #region unity messages

    private void FixedUpdate()
    {
        // A squared speed of 0.1 is a speed of about 0.32. Slower movement leaves directionVector
        // unchanged.
        if (rigidbody2D.velocity.sqrMagnitude >= 0.1f)
        {
            directionVector = rigidbody2D.velocity;
        }

        // Positive x maps to the Left variants and zero y counts as down. For example, a velocity
        // of (2, -1) gives DownLeft, which shows the front row mirrored.
        if (directionVector.y > 0)
        {
            if (directionVector.x > 0)
            {
                SwitchSprite(Direction.UpLeft);
            }
            else
            {
                SwitchSprite(Direction.UpRight);
            }
        }
        else
        {
            if (directionVector.x > 0)
            {
                SwitchSprite(Direction.DownLeft);
            }
            else
            {
                SwitchSprite(Direction.DownRight);
            }
        }
    }

    #endregion

    //-------------------------------------------------------------------------
    #region methods

    private void SwitchSprite(Direction direction)
    {
        // direction starts at DownLeft, the enum's zero value, so a first DownLeft result makes no
        // call to the sprite.
        if(this.direction == direction)
        {
            return;
        }

        this.direction = direction;
        switch (direction)
        {
            case Direction.UpLeft:
                unitSprite.SetUpLeftSprite();
                break;
            case Direction.DownLeft:
                unitSprite.SetDownLeftSprite();
                break;
            case Direction.UpRight:
                unitSprite.SetUpRightSprite();
                break;
            case Direction.DownRight:
                unitSprite.SetDownRightSprite();
                break;
        }
    }

    public void ClearDirection()
    {
        unitSprite.Clear();
    }

    #endregion
}
