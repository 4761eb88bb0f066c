/*
 * Draws an integer with one digit sprite per slot. SetValue only stores the number, and LateUpdate
 * redraws it through UpdateNum. UpdateNum fills m_sprite from the ones digit upward, pads or hides
 * unused slots, can centre the row and switches separator dots on or off. m_spriteName must list
 * the sprites for digits 0 to 9 in order.
 */
using UnityEngine;

public class NumUI : MonoBehaviour
{
    public  string[]         m_spriteName;
    public  tk2dSprite[]     m_sprite;
    public  GameObject[]     m_dot;
    public  bool             m_bShopDot;
    public  bool             m_bShopZero    = true;

    private int              m_value;

    /// <summary>
    /// Left at its default of 0, so any positive elapsed time triggers a redraw.
    /// </summary>
    private readonly float   UPDATE_WAIT;
    private float            updateElapsed;

    public bool              m_bSort;
    #region Methods

    public void LateUpdate()
    {
        updateElapsed += GameTimer.smoothDeltaTime;
        if (UPDATE_WAIT < updateElapsed)
        {
            updateElapsed -= UPDATE_WAIT;
            UpdateNum();
        }
    }

    /// <summary>
    /// Example with four sprites and value 305: sprites 0 to 2 get 5, 0 and 3. Sprite 3 shows 0
    /// (reading 0305) when m_bShopZero is set, and is hidden otherwise.
    /// </summary>
    private void UpdateNum()
    {
        int     digit   = 0;
        int     index   = 0;
        int     remaining = m_value;
        float   sum     = 0f;

        while (true)
        {
            if (m_sprite.Length > index)
            {
                if (remaining == 0)
                {
                    // For a value of 0: with m_bShopZero every slot shows 0; otherwise only slot 0
                    // shows it and the rest are hidden.
                    if (index == 0)
                    {
                        for (int i = 0; i < m_sprite.Length; i++)
                        {
                            if (m_bShopZero)
                            {
                                m_sprite[i].SetSprite(m_spriteName[0]);
                                sum += m_sprite[i].GetBounds().size.x;
                            }
                            else
                            {
                                if (i == 0)
                                {
                                    m_sprite[i].SetSprite(m_spriteName[0]);
                                    sum += m_sprite[i].GetBounds().size.x;
                                }
                                else
                                    m_sprite[i].gameObject.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        for (int i = index; i < m_sprite.Length; i++)
                        {
                            if (m_bShopZero)
                            {
                                m_sprite[i].SetSprite(m_spriteName[0]);
                                sum += m_sprite[i].GetBounds().size.x;
                            }
                            else
                                m_sprite[i].gameObject.SetActive(false);
                        }
                    }
                    break;
                }
                digit                           = remaining % 10;
                remaining                         /= 10; 
                m_sprite[index].gameObject.SetActive(true);
                m_sprite[index].SetSprite(m_spriteName[digit]);
                sum                             += m_sprite[index].GetBounds().size.x;                
                
                index++;
            }   
            else
            {
                // When there are more digits than sprites, every sprite shows 9; for example,
                // 12345 on four sprites reads 9999.
                if (remaining == 0)
                    break;
                for (int i = 0; i < m_sprite.Length; i++)
                {
                    m_sprite[i].SetSprite(m_spriteName[9]);
                    sum += m_sprite[i].GetBounds().size.x;                    
                }
                break;
            }
        }

        // Centres the row. gap starts at half the total width, and each sprite is placed half its
        // width left of gap. Two sprites 10 wide give x 5 for slot 0 (the ones digit, on the
        // right) and -5 for slot 1. Stops at the first inactive sprite.
        if (m_bSort)
        {
            float gap = sum * 0.5f;
            for (int i = 0; i < m_sprite.Length; i++)
            {
                if (!m_sprite[i].gameObject.activeInHierarchy)
                    break;
                Vector3 pos     = m_sprite[i].transform.localPosition;
                pos.x           = gap - m_sprite[i].GetBounds().size.x * 0.5f;
                gap             -= m_sprite[i].GetBounds().size.x;
                m_sprite[i].transform.localPosition = pos;
            }
        }
            
        if (m_bShopDot && !m_bSort)
        {
            // One dot per full group of three digits after the first: 7 digits give 2 dots and 3
            // digits give 0. m_bShopZero turns every dot on.
            int dotCount = (index - 1) / 3;
            for (int i = 0; i < m_dot.Length; i++)
            {
                if (dotCount > i || m_bShopZero)
                {
                    m_dot[i].SetActive(true);
                }
                else
                {
                    m_dot[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// The display changes only on the next LateUpdate; setting the same value again does nothing.
    /// </summary>
    public void SetValue(int n)
    {
        if (m_value == n)
            return;
        else
            m_value = n;
    }

    #endregion
}
