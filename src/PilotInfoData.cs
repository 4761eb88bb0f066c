/*
 * Holds sprite references for a pilot's head, body and hip, plus its key object. Init needs a
 * "Pilot" child whose first three children are head, body and hip, in that order, and a "Key"
 * child. It also unlocks the pilot once the stage-clear target has been reached.
 */
using UnityEngine;

public class PilotInfoData : MonoBehaviour
{

    /// <summary>
    /// Groups the sprites of each body section under the Pilot child with the Key object.
    /// </summary>
    public class Data
    {
        public GameObject key;
        public tk2dSprite[] head;
        public tk2dSprite[] body;
        public tk2dSprite[] hip;
    }

    Transform parent;

    public int pilotIndex = 0;
    public int stageClearTargetindex = 0;
    public PilotInfoData.Data data = null;

    public PilotInfoData.Data GetData
    {
        get { return this.data; }
    }

    public void Init()
    {
        if (data == null)
            data = new PilotInfoData.Data();

        // FindChild returns null for a missing child, so without "Pilot" or "Key" the lines that
        // follow throw.
        parent = this.transform.FindChild("Pilot");

        data.head = parent.GetChild(0).GetComponentsInChildren<tk2dSprite>();
        data.body = parent.GetChild(1).GetComponentsInChildren<tk2dSprite>();
        data.hip = parent.GetChild(2).GetComponentsInChildren<tk2dSprite>();

        Transform keyobj = this.transform.FindChild("Key");
        data.key = keyobj.gameObject;

        // Only the Key's first child receives the localized text, and only if the Key has a child.
        if (keyobj.childCount > 0)
        {
            tk2dTextMesh mesh = keyobj.GetChild(0).GetComponent<tk2dTextMesh>();

            mesh.text = DataManager.Instance.GetString("ST_CHARACTERS_LEVEL_SHOP_000002", 0);
        }

        this.StageClearBuyPilot();
    }

    public tk2dSpriteAnimator GetEyeSpriteAnim()
    {
        // Uses the parent set by Init, so Init must run before this method.
        Transform head = parent.FindChild("Head");

        return head.GetComponentInChildren<tk2dSpriteAnimator>();

    }

    private void StageClearBuyPilot()
    {
        // A target of 0 disables the unlock. For example, a target of 5 with clearStageIndex 5
        // adds pilotIndex to the character list.
        if (this.stageClearTargetindex != 0)
        {
            int clearIndex = (int)DataManager.Instance.GetAccountData.clearStageIndex.Value;

            if (this.stageClearTargetindex <= clearIndex)
            {
                DataManager.Instance.GetAccountData.AddCharacterList(this.pilotIndex);
            }
        }

    }

}
