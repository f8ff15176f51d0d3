/*
 * Shows one item attribute as an upper-case label and a horizontal fill bar sized from the
 * attribute's value and the min and max the Items singleton reports for that item and attribute.
 * SetAttribute stores both references and uses a translated name when one exists; UpdateValue
 * returns early until SetAttribute has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineShopItemPanelAttribute : MonoBehaviour 
{
    public Text label;
    public RectTransform rectFrame;
    public RectTransform rectFill;

    private GameEngineItemAttribute attribute_;
    private GameEngineItemDefinition itemDefinition_;

    public void SetAttribute(GameEngineItemAttribute attribute, GameEngineItemDefinition itemDefinition)
    {
        attribute_ = attribute;
        itemDefinition_ = itemDefinition;

        string key = attribute.name;
        if(MonoSingleton<CallAndroidHelper>.instance.translates.ContainsKey(key))
        {
            key = MonoSingleton<CallAndroidHelper>.instance.translates[key];
        }

        label.text = key.ToUpper();
    }

    void UpdateGraph(float min, float max, float v, RectTransform frame, RectTransform fill)
    {
        // Min, max and value are all scaled by 100 alike; the fourth argument is 15% of the frame
        // width, cut to an int, so a 400-wide frame gives 60.
        float w = GameEngineMath.ScaleValueWithSource(v*100.0f, min*100.0f, max*100.0f, (int)(frame.rect.width/100.0*15.0), frame.rect.width);
        fill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, w);
    }

    public void UpdateValue()
    {
        if(itemDefinition_ == null || attribute_ == null)
        {
            return;
        }

        if(GameEngineSingleton<Items>.Instance != null)
        {
            float min;
            float max;
            GameEngineSingleton<Items>.Instance.GetMinMaxForItemAndAttribute(itemDefinition_, attribute_, out min, out max);
            UpdateGraph(min, max, attribute_.value, rectFrame, rectFill);
        }
    }
}
