// Stand-in for the Play Games plug-in, a sign-in service that is not rebuilt here: it never signs in.
// Activate makes it the Social platform; Authenticate, ReportProgress and ReportScore call back with false.
// What it was given to report is kept in Reports.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {
public class PlayGamesPlatform : ISocialPlatform, ILocalUser {
	public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
	public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }
	public readonly List<string> Reports = new List<string>();
	public ILocalUser localUser => this;
	public bool authenticated => false;
	public void Authenticate(Action<bool> callback) => callback(false);
	public void SignOut() {}
	public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Reports.Add("progress " + achievementID + " " + progress); callback(false); }
	public void ReportScore(long score, string board, Action<bool> callback) { Reports.Add("score " + board + " " + score); callback(false); }
	public void ShowAchievementsUI() {}
	public void ShowLeaderboardUI() {}
}
}
