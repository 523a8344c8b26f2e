/*
 * Declares achievement status values and achievement, UI and sign-out calls with empty bodies, so
 * each returns immediately without invoking callback.
 */
using System;

using UnityEngine;


public class GooglePlayServiceModule
{
    public enum AchievementStatus
    {
        Close   = 0,
        Open    = 1,
        Hide    = 2,
    }

    static bool alreay_login;

    public void Achievement(string achievementID, AchievementStatus status, Action<bool> callback) { }

    public void ShowAchievementsUI() { }

    public void SignOut() { }
}
