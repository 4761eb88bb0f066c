/*
 * Slides the current boss horizontally to x = 240. Init records the boss's start position and
 * picks a direction. Each UpdataCharacterPosX call then advances the stored copy by the main
 * character's move speed times the smoothed frame time, clamps it at 240 and writes it to the boss
 * transform. Once it clamps, the direction drops to 0 and later calls do nothing.
 */
using UnityEngine;

public class BossUpdatePosition
{
    private Vector3 bossPos = Vector3.zero;

    private Vector3 myPos = Vector3.zero;

    private float SCREEN_WIDTH = 240.0f;

    private int dirX = 0;
    public int DirX { get { return dirX; } }

    public bool Init()
    {
        if (UnitControlManager.Instance == null)
        {
            return false;
        }

        if (UnitControlManager.Instance.CurrentBoss == null)
        {
            return false;
        }

        bossPos = UnitControlManager.Instance.CurrentBoss.transform.position;
        myPos = this.bossPos;

        SCREEN_WIDTH = 240.0f;
        dirX = 0;

        // A boss starting at x = 300 gets -1 and moves left. One already at exactly 240 keeps 0,
        // so its position is never written.
        if (bossPos.x > SCREEN_WIDTH)
        {
            dirX = -1;
        }
        else if (bossPos.x < SCREEN_WIDTH)
        {
            dirX = 1;
        }

        bossPos.x = 240.0f;

        return true;
    }

    public void UpdataCharacterPosX()
    {
        if (dirX == 0)
        {
            return;
        }

        if (dirX != 0)
        {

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

        UnitControlManager.Instance.CurrentBoss.transform.position = myPos;
    }
}
