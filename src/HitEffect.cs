/*
 * Flashes a unit's materials when it is hit. Owner must be set before InitColorEffect, which
 * collects renderers by unit type and sets their base colour to black. SetHitColor switches to
 * white, or to the boss's hitColor, and starts the timer. LateUpdate, called by the owner,
 * restores black through ColorReturn after 0.1 seconds. Plain enemies and summons tint
 * "_FillColor" on a single renderer; parts, big enemies and bosses tint "_HitColor" on every
 * collected renderer.
 */
using UnityEngine; 
using System.Collections.Generic;

public class HitEffect  
{
    /// <summary>
    /// Flash length in seconds, measured with GameTimer.smoothDeltaTime.
    /// </summary>
    private float maxChangeTime = 0.1f;
    private float checkTime = 0f;
    private bool startEffect = false;

    private Renderer unitRenderer;
    /// <summary>
    /// Only appended to, in InitColorEffect; never cleared.
    /// </summary>
    private List<Renderer> objRender = new List<Renderer>();

    private BaseUnit owner;
    public BaseUnit Owner
    {
        set { owner = value; }
    }

    private Color bossHitColor;

    public void InitColorEffect()
    {
        if (owner == null) return;
        if (owner.gameObject == null) return;

        if (owner.unitType == eUnitType.ENEMY || owner.unitType == eUnitType.ENEMY_SUMMON)
        {
            // Using material rather than sharedMaterial gives this renderer its own material
            // instance, so only this unit changes colour.
            unitRenderer = owner.GetComponentInChildren<Renderer>();
            if (unitRenderer != null)
                unitRenderer.material.SetColor("_FillColor", Color.black);
        }
        else if (owner.unitType == eUnitType.ENEMY_PART || owner.unitType == eUnitType.BIG_ENEMY)
        {
            Renderer[] tempRenderer = owner.GetComponentsInChildren<Renderer>();
            if(tempRenderer != null)
            {
                for (int i = 0; i < tempRenderer.Length; i++)
                {
                    if (tempRenderer[i] == null) continue;
                    objRender.Add(tempRenderer[i]);
                }
            }

            for (int i = 0; i < objRender.Count; i++)
            {
                if (objRender[i] == null) continue;
                objRender[i].material.SetColor("_HitColor", Color.black);
            }
       }
        else if (owner.unitType == eUnitType.BOSS)
        {
            Boss objBoss = (owner is Boss) ? (owner as Boss) : null;
            if (objBoss != null)
                bossHitColor = objBoss.hitColor;

            Renderer[] tempRenderer = owner.GetComponentsInChildren<Renderer>();
            if(tempRenderer != null)
            {
                for (int i = 0; i < tempRenderer.Length; i++)
                {
                    if (tempRenderer[i] == null) continue;
                    // Boss renderers tagged NotHitEffect keep their colour; a part object carrying
                    // that tag is excluded entirely.
                    if(tempRenderer[i].gameObject.tag == "NotHitEffect") continue;
                    objRender.Add(tempRenderer[i]);
                }
            }

            for (int i = 0; i < objBoss.enemyPart.Length; i++)
            {
                if (objBoss.enemyPart[i].enemy == null) continue;
                if (objBoss.enemyPart[i].enemy.gameObject.tag == "NotHitEffect") continue;

                Renderer[] partRenderer = objBoss.enemyPart[i].enemy.GetComponentsInChildren<Renderer>();
                if (partRenderer == null) continue;
                for (int j = 0; j < partRenderer.Length; j++)
                {
                    if (partRenderer[j] == null) continue;
                    objRender.Add(partRenderer[j]);
                }
            }

            for (int i = 0; i < objRender.Count; i++)
            {
                if (objRender[i] == null) continue;
                objRender[i].material.SetColor("_HitColor", Color.black);
            }
        }
        startEffect = false;
    }

    public void SetHitColor()
    {
        if (owner == null) return;
        if (owner.gameObject == null) return;

        if (owner.unitType == eUnitType.ENEMY || owner.unitType == eUnitType.ENEMY_SUMMON)
        {
            if (unitRenderer != null)
                unitRenderer.material.SetColor("_FillColor", Color.white);
        }
        else if (owner.unitType == eUnitType.ENEMY_PART || owner.unitType == eUnitType.BIG_ENEMY)
        {
            if (objRender != null)
            {
                for (int i = 0; i < objRender.Count; i++)
                {
                    if (objRender[i] == null) continue;
                    objRender[i].material.SetColor("_HitColor", Color.white);
                }
            }
        }
        else if (owner.unitType == eUnitType.BOSS)
        {
            if (objRender != null)
            {
                for (int i = 0; i < objRender.Count; i++)
                {
                    if (objRender[i] == null) continue;
                    objRender[i].material.SetColor("_HitColor", bossHitColor);
                }
            }
        }

        // Starts the LateUpdate countdown.
        startEffect = true;
    }

    public void ColorReturn()
    {
        if (owner == null) return;
        if (owner.gameObject == null) return;

        if (owner.unitType == eUnitType.ENEMY || owner.unitType == eUnitType.ENEMY_SUMMON)
        {
            if (unitRenderer != null)
                unitRenderer.material.SetColor("_FillColor", Color.black);
        }
        else if (owner.unitType == eUnitType.ENEMY_PART || owner.unitType == eUnitType.BOSS || owner.unitType == eUnitType.BIG_ENEMY)
        {
            if (objRender != null)
            {
                for (int i = 0; i < objRender.Count; i++)
                {
                    if (objRender[i] == null) continue;
                    objRender[i].material.SetColor("_HitColor", Color.black);
                }
            }
        }

        startEffect = false;
    }

    /// <summary>
    /// checkTime is reset only when the colour returns, so a second hit during a flash does not
    /// extend it: a hit 0.06 seconds in still ends at 0.1 seconds.
    /// </summary>
    public void LateUpdate()
    {
        if (startEffect == false) return;

        if (owner == null) return;

        checkTime += GameTimer.smoothDeltaTime;
        if (checkTime >= maxChangeTime)
        {
            ColorReturn();
            checkTime = 0f;
        }

    }
}
