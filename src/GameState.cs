using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Data that saves our game (serialized data from gamecontroller.)
/// </summary>
[Serializable]
public class GameState
{
    public double gems;
    public double guano;
    public double gold;
    public double ppp;
    public bool weedSuit;
    public double lifetimeEarnings;
    public double lifetimeGold;
    public double totalPuffPuffUsed;
    public double lastWatched;
    public int vidWatched;
    public double videoBonusTime;
    public double goldPurchased;
    public double goldPurchased420;
    public double totalCash;
    public GameController.TutorialStep tutorialStep;
    public bool simpleUpgrader;
    public bool fastPurchaseUpgrader;
    public int nextEntrepreneurUnlock;
    public double numResets;
    public double videoBonusTimeLeft;
    public double lastWatchedVideoTime;
    public double videoBonusTimeLeft420;
    public bool facebookBonus;
    public bool fbConnected;
    public int videoWatched;
    public bool unlockTutorialShown;
    public bool upInSmokeTutorialShown;
    public bool goldTutorialShown;
    public bool guanoTutorialShown;
    public double stopTime;
    public bool trackFacebookOff;
    public int badge420level;
    public int badgeJamaicaLevel;
    public int badgeLoveLevel;
    public int badgeHorrorLevel;
    public int badgeGOSLevel;
    public int gotBonusGems;
    public double GOSUnlockTimeLeft;
    public double bongTimerCurrentTime;
    public bool bongTimerCooldown;
    public bool purchasedBefore;

    /// <summary>
    /// The array lengths are fixed when the object is created. Any index at or past the length
    /// throws.
    /// </summary>
    public bool[] guanoUsed = new bool[10];
    public int amountMultiplier = 1;
    public bool audio = true;
    /// <summary>
    /// This default applies to new saves. Loaded data can replace it.
    /// </summary>
    public double pppEffectiveness = 0.02;
    public double profitMultiplier = 1;
    public bool[] upgrades = new bool[500];
    public bool[] upgradesPuff = new bool[250];
    public bool audioOn = true;
    public Business[] businesses = new Business[10];

    public bool synchedPlayfab;

    public GameState()
    {
        this.GOSUnlockTimeLeft = 0;
    }

    public Dictionary<string, string> TurnToDict()
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        // The state is held in public fields, so those are what is read here.
        FieldInfo[] fields = this.GetType().GetFields();
        for (int i = 0; i < fields.Length; i++)
        {
            FieldInfo fieldInfo = fields[i];
            Debug.Log(fieldInfo.Name);
            // A field whose value is null throws on ToString, and that stops the whole
            // conversion.
            dictionary.Add(fieldInfo.Name, fieldInfo.GetValue(this).ToString());
        }

        // Logging is a separate pass, so each entry is printed only after every field has been
        // converted.
        foreach (string item in dictionary.Keys)
        {
            Debug.Log("nameProperty " + item + " value: " + dictionary[item]);
        }
        return dictionary;
    }
}
