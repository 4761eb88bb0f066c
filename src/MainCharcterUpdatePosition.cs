/*
 * Moves the main character to x = 240 and to its recorded mainPosition height, with one update
 * method per axis. Init caches the character's world position as the moving copy, raises its unit
 * object's local height by 400, picks a direction for each axis and plays the blink effect.
 * UpdataCharacterPosX and UpdataCharacterPosY then step that shared copy and write it to the
 * transform. End lowers the unit object by the same 400.
 */
using UnityEngine;

public class MainCharcterUpdatePosition
{
    private Vector3 mainCharacterPos = Vector3.zero;
    private Vector3 mainCharacterLocalPos = Vector3.zero;

    private Vector3 myPos = Vector3.zero;

    private float SCREEN_WIDTH = 240.0f;

    private int dirX = 0;
    private int dirY = 0;

    private bool playEffect = false;

    public bool Init()
    {
        if(UnitControlManager.Instance == null)
        {
            return false;
        }

        if(UnitControlManager.Instance.MainCharacter == null)
        {
            return false;
        }

        mainCharacterPos = UnitControlManager.Instance.MainCharacter.transform.position;

        myPos = this.mainCharacterPos;

        mainCharacterLocalPos = UnitControlManager.Instance.MainCharacter.unitObject.transform.localPosition;
        // The raised local offset is cached here. End subtracts 400 from this cached value, so End
        // expects a successful Init to have run first.
        mainCharacterLocalPos.y = mainCharacterLocalPos.y + 400.0f;
        UnitControlManager.Instance.MainCharacter.unitObject.transform.localPosition = mainCharacterLocalPos;

        SCREEN_WIDTH = 240.0f;
        dirX = 0;
        dirY = 0;

        if (mainCharacterPos.x > SCREEN_WIDTH)
        {
            dirX = -1;
        }
        else if (mainCharacterPos.x < SCREEN_WIDTH)
        {
            dirX = 1;
        }

        // The y target is the character's mainPosition. Starting above it gives -1, below it +1,
        // and level with it leaves y still.
        if (mainCharacterPos.y > UnitControlManager.Instance.MainCharacter.mainPosition.y)
        {
            dirY = -1;
        }
        else if (mainCharacterPos.y < UnitControlManager.Instance.MainCharacter.mainPosition.y)
        {
            dirY = 1;
        }

        mainCharacterPos.x = 240.0f;
        mainCharacterPos.y = UnitControlManager.Instance.MainCharacter.mainPosition.y;

        ShowBlinkEffect();

        // This resets the guard after the blink, so a later ShowBlinkEffect call, or the next
        // Init, plays the effect again.
        playEffect = false;
        return true;
    }

    public void ShowBlinkEffect()
    {
        if (playEffect)
        {
            return;
        }

        Vector3 tempPosition = new Vector3(240.0f, 400.0f, 50.0f);
        HFEffectManager.Instance.PlayEffect("FX_Blink", true, null, tempPosition, Vector3.zero, Vector3.one);

        playEffect = true;
    }

    public void UpdataCharacterPosX()
    {
        if (UnitControlManager.Instance == null || UnitControlManager.Instance.MainCharacter == null)
        {
            return;
        }

        if (dirX == 0)
        {
            return;
        }

        if (dirX != 0)
        {

            // Both axes step the same myPos. The X and Y updates can therefore run in either order
            // in one frame, and the written position keeps both steps.
            float distance = dirX * GameTimer.smoothDeltaTime * UnitControlManager.Instance.MainCharacter.moveSpeed;
            myPos.x += distance;

            if (dirX == -1)
            {
                if (this.myPos.x < SCREEN_WIDTH)
                {
                    this.myPos.x = SCREEN_WIDTH;
                    dirX = 0;
                }
            }
            else if (dirX == 1)
            {
                if (this.myPos.x > SCREEN_WIDTH)
                {
                    this.myPos.x = SCREEN_WIDTH;
                    dirX = 0;
                }
            }
        }

        UnitControlManager.Instance.MainCharacter.transform.position = myPos;
    }

    public void UpdataCharacterPosY()
    {
        if (UnitControlManager.Instance == null || UnitControlManager.Instance.MainCharacter == null)
        {
            return;
        }

        if (dirY == 0)
        {
            return;
        }

        if (dirY != 0)
        {

            float distance = dirY * GameTimer.smoothDeltaTime * UnitControlManager.Instance.MainCharacter.moveSpeed;
            // Vertical travel runs at twice the horizontal rate. At moveSpeed 300 and a 0.02 s
            // step, x moves 6 units while y moves 12.
            myPos.y += distance * 2.0f;

            if (dirY == -1)
            {
                if (this.myPos.y < mainCharacterPos.y)
                {
                    this.myPos.y = mainCharacterPos.y;
                    dirY = 0;
                }
            }
            else if (dirY == 1)
            {
                if (this.myPos.y > mainCharacterPos.y)
                {
                    this.myPos.y = mainCharacterPos.y;
                    dirY = 0;
                }
            }
        }

        UnitControlManager.Instance.MainCharacter.transform.position = myPos;
    }

    public void End()
    {
        mainCharacterLocalPos.y = mainCharacterLocalPos.y - 400.0f;

        if(UnitControlManager.Instance != null && UnitControlManager.Instance.MainCharacter != null)
        {
            UnitControlManager.Instance.MainCharacter.unitObject.transform.localPosition = mainCharacterLocalPos;
        }
    }
}
