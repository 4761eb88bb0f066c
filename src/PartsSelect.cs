/*
 * Builds a preview of every weapon part and shows only the equipped one. Init creates one
 * WeaponParts per st_weapon_parts row under the key "WeaponEquip", keeping list positions aligned
 * with table rows by storing null for parts that could not be created. It then parents each part
 * under rightParts, hidden, and calls OnRightSetting to activate and arm only the part matching
 * the account's mainWeaponParts. The right and left animators are moved by fixed x offsets of 80
 * and -80.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartsSelect : MonoBehaviour
{
    public GameObject rightParts;

    public GameObject partsSpriteR;

    /// <summary>
    /// DicInsert uses Dictionary.Add, so a second Init with the same key throws an
    /// ArgumentException.
    /// </summary>
    Dictionary<string, List<WeaponParts>> weaponPartsList = new Dictionary<string, List<WeaponParts>>();

    /// <summary>
    /// left holds x = 80 and right holds x = -80; SetPartsViewPosition puts the right animator at
    /// left and the left animator at right.
    /// </summary>
    Vector3 left = new Vector3(80f, 0f, 0f);
    Vector3 right = new Vector3(-80f, 0f, 0f);


    public void Init()
    {
        this.DicInsert("WeaponEquip");

        // Every table row is placed; entries whose creation failed stay null in the list.
        int count = DataManager.Instance.dataTable.st_weapon_parts.Count;
        for (int i = 0; i < count; i++)
        {
            this.SetPartsViewPosition(weaponPartsList["WeaponEquip"][i], this.rightParts.transform);
        }

        this.OnRightSetting();
    }

    /// <summary>
    /// For "WeaponEquip", the right animator moves to left (x 80) and the left animator to the
    /// origin; for any other key, the right animator goes to the origin and the left to right (x
    /// -80).
    /// </summary>
    void WeaponInit(string weaponKey, int index)
    {
        Animator leftAnim = weaponPartsList[weaponKey][index].leftAnimController;
        Animator rightAnim = weaponPartsList[weaponKey][index].rightAnimController;

        if (weaponKey == "WeaponEquip")
        {
            if (rightAnim != null)
            {
                rightAnim.transform.localPosition = left;
            }
            if (leftAnim != null)
            {
                leftAnim.transform.localPosition = Vector3.zero;
            }
        }
        else
        {
            if (rightAnim != null)
            {
                rightAnim.transform.localPosition = Vector3.zero;
            }
            if (leftAnim != null)
            {
                leftAnim.transform.localPosition = right;
            }
        }
    }

    void DicInsert(string strkey)
    {
        List<WeaponParts> list = new List<WeaponParts>();

        int count = DataManager.Instance.dataTable.st_weapon_parts.Count;
        for (int i = 0; i < count; i++)
        {
            WeaponParts wp = UnitManager.Instance.CreatePreWeaponPartsList(
                DataManager.Instance.dataTable.st_weapon_parts[i].Index);
            if (wp == null)
            {
                list.Add(null);
                continue;
            }

            if (wp.GetWeapon != null)
            {
                for (int j = 0; j < wp.GetWeapon.Length; j++)
                {
                    if (wp.GetWeapon[j] == null)
                        continue;
                    // Only the first CASTING weapon is used: its castingTime[3] is passed to
                    // ChangeMainWeapon, so that array needs at least four entries.
                    if (wp.GetWeapon[j].weaponLaunchType != eWeaponLaunchType.CASTING)
                        continue;

                    wp.ChangeMainWeapon(wp.rightUIWeaponIndex, wp.GetWeapon[j].castingTime[3]);

                    break;
                }
            }

            // Projectile depth follows this component's world z.
            wp.SetProjectileDepth(this.transform.position.z);

            list.Add(wp);
        }

        weaponPartsList.Add(strkey, list);
    }

    void SetPartsViewPosition(WeaponParts weapon, Transform parent)
    {
        if (weapon == null)
            return;

        if (weapon.rightAnimController != null)
        {
            weapon.rightAnimController.transform.localPosition = left;
        }

        if (weapon.leftAnimController != null)
        {
            weapon.leftAnimController.transform.localPosition = right;
        }

        // The part takes the parent's scale and world position, then stays inactive until
        // OnRightSetting turns it on.
        weapon.transform.parent = parent.transform;
        weapon.transform.localScale = parent.transform.localScale;
        weapon.transform.position = parent.transform.position;
        weapon.gameObject.SetActive(false);
    }

    public void SpriteShowControl(bool show)
    {
        // The sprite is shown when show is false, and hidden when it is true.
        this.partsSpriteR.SetActive(!show);
    }

    public void OnRightSetting()
    {
        // A value of 0 means no part is equipped; the method returns and every part stays hidden.
        int index = (int)DataManager.Instance.GetAccountData.mainWeaponParts.Value;
        if (index == 0)
            return;

        // If the Index is not found, listIndex stays 0 and the first row's part is shown.
        int listIndex = 0;

        for (int i = 0; i < DataManager.Instance.dataTable.st_weapon_parts.Count; i++)
        {
            if (DataManager.Instance.dataTable.st_weapon_parts[i].Index == index)
            {
                listIndex = i;
                break;
            }
        }

        // WeaponInit runs again only while the left animator sits at a negative x. For example,
        // after Init it is at -80, so WeaponInit moves it to 0 and the right animator to 80.
        if (this.weaponPartsList["WeaponEquip"][listIndex] != null
            && this.weaponPartsList["WeaponEquip"][listIndex].leftAnimController != null
            && this.weaponPartsList["WeaponEquip"][listIndex].leftAnimController.transform.localPosition.x < 0f)
        {
            this.WeaponInit("WeaponEquip", listIndex);
        }

        // Leaves exactly one non-null part active and attacking, and all the others inactive and
        // not attacking.
        for (int i = 0; i < this.weaponPartsList["WeaponEquip"].Count; ++i)
        {
            if (this.weaponPartsList["WeaponEquip"][i] == null)
            {
                continue;
            }

            if (i == listIndex)
            {
                this.weaponPartsList["WeaponEquip"][i].gameObject.SetActive(true);
                this.weaponPartsList["WeaponEquip"][i].SetAttack(true);
            }
            else
            {
                this.weaponPartsList["WeaponEquip"][i].gameObject.SetActive(false);
                this.weaponPartsList["WeaponEquip"][i].SetAttack(false);
            }
        }
    }

}
