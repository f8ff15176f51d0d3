/*
 * Shows one indicator per page and colours the current one. SetPage clones the first child until
 * there are enough indicators, then shows the first count children in the selected or unselected
 * colour and hides the rest.
 */
using UnityEngine.UI;
using UnityEngine;

public class GameEngineScrollIndicators : MonoBehaviour {

    private int maxSize;

    public Color colorSelected;
    public Color colorNotSelected;

    public void Awake()
    {
        maxSize = this.transform.childCount;
    }

    public void SetPage(int page, int count)
    {
        int idx = 0;

        var diff = count - this.transform.childCount;

        if (diff > 0)
        {
            // Needs at least one child to clone; surplus children are never destroyed, only
            // hidden.
            Transform original = this.transform.GetChild(0);

            for (; diff > 0; diff--)
            {
                Transform child = GameObject.Instantiate(original);
                child.SetParent(this.transform, false);
                child.localScale = original.localScale;
            }
        }


        foreach (Transform child in this.transform)
        {
            // One page or none shows no indicators. Example: 3 children and SetPage(2, 5) add two
            // clones and colour the third of five.
            if (count > idx && count > 1)
            {

                child.gameObject.SetActive(true);
                var img = child.GetComponent<Image>();

                img.color = page == idx ? colorSelected : colorNotSelected;

            }
            else
            {
                child.gameObject.SetActive(false);
            }

            idx++;
        }
    }
}
