/*
 * Fills a reward popup from rewardItem and reacts to animation events. Show needs rewardItem set;
 * it copies name, sprite and unlock text, and shows the label over the image only when the item
 * has sprite text. OnFullyVisible plays the attached sound, and OnAnimationDone destroys the
 * bubble 0.1 seconds later.
 */
using UnityEngine;
using UnityEngine.UI;



public class RewardBubble : MonoBehaviour
{
    public Text rewardText;
    public Text rewardCondition;
    public Image rewardImage;

    public GameEngineItemDefinition rewardItem;

    public Text labelImageText;



    public void Show()
    {
        rewardText.text = rewardItem.itemName;

        // Lookup the unlock text based on the reward item
        rewardCondition.text = Items.Instance.GetUnlockTextForItem(rewardItem);
        rewardImage.sprite = rewardItem.itemSprite;

        labelImageText.gameObject.SetActive(false);
        if (string.IsNullOrEmpty(rewardItem.itemSpriteText) == false)
        {
            labelImageText.text = rewardItem.itemSpriteText;
            labelImageText.color = rewardItem.itemSpriteTextColor;
            labelImageText.gameObject.SetActive(true);
        }
    }



    public void OnFullyVisible()
    {
        AudioSource aud = GetComponent<AudioSource>();
        aud.Play();
    }



    public void OnAnimationDone()
    {
        Destroy(gameObject, 0.1f);
    }
}
