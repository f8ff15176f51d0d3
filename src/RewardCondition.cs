/*
 * Serializable unlock rule for an item: a condition type, display text, and a required value held
 * beside a current counter that Sync or the property sets.
 */
using UnityEngine;
using System;

[System.Serializable]
public class RewardCondition
{
    [HideInInspector]
    public GameEngineItemDefinition item;

    public RewardConditionType rewardConditionType;

    public string unlockDescriptionText;

    public int valueRequired = 0;

    private int _valueCurrent = 0;

    public int valueCurrent
    {
        get
        {
            return _valueCurrent;
        }

        set
        {
            _valueCurrent = value;
        }
    }



    // Set the curent value without any observers
    public void Sync(int value_)
    {
        _valueCurrent = value_;
    }
}
