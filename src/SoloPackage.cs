/*
 * Shows a single package banner. Create finds the st_package row for a package Index, picks the
 * short or long item prefab from BannerSize, resizes the background and moves this object, then
 * clones the item under parent and hands it the row position and a buy callback. A purchase passes
 * the row position to onBuyHandler, then OnExit invokes onExit and destroys the first child of
 * parent.
 */
using UnityEngine;

public class SoloPackage : MonoBehaviour
{

    public GameObject parent;

    public tk2dSlicedSprite backSprite;

    public System.Action onExit;

    private OnBuyHandler onBuyHandler;
    private readonly float longHeight = 352.662f;
    private readonly float shortHeight = 192.662f;


	public delegate void OnBuyHandler(int index);


	public void Create(int index, GameObject itemL, GameObject itemS, OnBuyHandler handler)
    {
        // The handler from the first Create is kept; handlers passed to later calls are ignored.
        if (this.onBuyHandler == null)
            this.onBuyHandler = handler;


        DataManager dataMgr = DataManager.Instance;
        DataTable dataTable = dataMgr.dataTable;

        int findIndex = 0;
        int len = dataTable.st_package.Count;
        GameObject clone = null;

        // The loop does not stop early, so the last matching row wins; if no row matches,
        // findIndex stays 0 and row 0 is shown.
        for (int i = 0; i < len; i++)
        {
            if (dataTable.st_package[i].Index == index)
            {
                findIndex = i;
            }
        }


        // A BannerSize of 1 chooses the short layout (height 192.662, y 100); any other value
        // chooses the long one (height 352.662, y 200).
        if (dataTable.st_package[findIndex].BannerSize == 1)
        {
            clone = Instantiate(itemS) as GameObject;

            backSprite.dimensions = new Vector2(backSprite.dimensions.x, shortHeight);

            this.transform.localPosition = new Vector3(this.transform.localPosition.x, 100f);
        }
        else
        {
            clone = Instantiate(itemL) as GameObject;

            backSprite.dimensions = new Vector2(backSprite.dimensions.x, longHeight);

            this.transform.localPosition = new Vector3(this.transform.localPosition.x, 200f);
        }


        clone.SetActive(true);
        clone.transform.parent = parent.transform;
        clone.transform.localPosition = Vector3.zero;

        PackageItemBox box = clone.GetComponent<PackageItemBox>();
        // The box receives the row position, not the package Index, together with BuyItem as its
        // callback.
        box.Init(findIndex, BuyItem);

    }

    private void BuyItem(int index)
    {
        if (this.onBuyHandler != null)
            this.onBuyHandler.Invoke(index);

        OnExit();
    }

    private void OnExit()
    {
        if(this.onExit != null)
            this.onExit.Invoke();

        // Only child 0 of parent is destroyed, which removes the clone when it is the only child.
        Destroy(parent.transform.GetChild(0).gameObject);
    }

}
