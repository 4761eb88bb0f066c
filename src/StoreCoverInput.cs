/*
 * Turns horizontal swipes and button calls on a store cover into a wrapping index over Count
 * items, and asks the owning StoreCoverPopup to redraw at that index. It also fills a scrollable
 * description from the pilot upgrade table, rewinds it to the top, and forwards the description
 * button to the callback set by Init. Swipes are ignored while a saved "Tutorial" prefab is active
 * in the hierarchy.
 */
using UnityEngine;

public class StoreCoverInput : MonoBehaviour
{
    public tk2dTextMesh description;
    public tk2dUIScrollableArea scroll;
    public GameObject descriptionBtn;

    public int CurrentIndex
    {
        get { return currentIndex; }
        set { currentIndex = value; }
    }
    public int Count
    {
        get { return count; }
        set { count = value; }
    }
    public StoreCoverPopup CoverPopup
    {
        get { return coverPopup; }
        set { coverPopup = value; }
    }

    private Vector3 dragStart = Vector3.one;
    private Vector3 dragEnd = Vector3.zero;

    private int currentIndex = 0;
    private int count = 0;

    private System.Action descriptionAction;

    private StoreCoverPopup coverPopup;

    private void Awake()
    {
        // Falls back to the nearest StoreCoverPopup up the hierarchy when none was assigned.
        if (CoverPopup == null) CoverPopup = GetComponentInParent<StoreCoverPopup>();
    }

    public void Init(System.Action action)
    {
        descriptionAction = action;
    }

    private void OnSlideDown()
    {
        GameObject obj = PopupManager.Instance.FindSavePrefab("Tutorial");
        if (obj != null && obj.activeInHierarchy == true) return;
        
        dragStart = Input.mousePosition;
    }

    private void OnSlideUp()
    {
        GameObject obj = PopupManager.Instance.FindSavePrefab("Tutorial");
        if (obj != null && obj.activeInHierarchy == true) return;
        
        dragEnd = Input.mousePosition;

        // A tap with no movement does nothing, and only drags that move further sideways than up
        // or down change the index.
        if (dragStart != dragEnd)
        {
            float v = Mathf.Abs(dragStart.y - dragEnd.y);
            float h = Mathf.Abs(dragStart.x - dragEnd.x);
            if (h > v)
            {
                // A leftward drag (start x greater than end x) counts as left and advances the
                // index.
                ChangeInfo((int)dragStart.x > (int)dragEnd.x);
            }
        }
    }

    public void ChangeInfo(bool left)
    {
        MainMenuScene.Instance.lobbySound.PlayOneShotAudio("UI_Slide", eSoundType.FX);
        if (left)
        {
            currentIndex += 1;
        }
        else
        {
            currentIndex -= 1;
        }

        // Wraps both ways: with count 5, index 4 plus one becomes 0, and index 0 minus one becomes
        // 4.
        if (currentIndex >= count)
        {
            currentIndex = 0;
        }
        else if (currentIndex < 0)
        {
            currentIndex = count - 1;
        }

        CoverPopup.Render(currentIndex, left);
    }

    public void DescriptionRender(int index)
    {
        DataManager dMgr = DataManager.Instance;
        DataTable data = dMgr.dataTable;
        string key = data.st_upgrade_pilot[index].Description;
        description.text = dMgr.GetString(key);

        // The content length follows the rendered text height, and the scroll resets to the top
        // for each new description.
        scroll.ContentLength = description.renderer.bounds.size.y;
        scroll.Value = 0;
    }

    public int GetCurrentIndex()
    {
        return currentIndex;
    }

    private void OnCharacterDescriptionButton()
    {
        MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);

        if (descriptionAction != null)
        {
            descriptionAction();
        }
    }

    public void DescriptionButtonShow(bool show)
    {
        descriptionBtn.SetActive(show);
    }
}
