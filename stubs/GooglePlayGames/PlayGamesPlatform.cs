// Stand-in for the Play Games plug-in, a sign-in service that is not rebuilt here: it never signs in.
// Activate makes it the Social platform; Authenticate, ReportProgress and ReportScore call back with false.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {
public class PlayGamesPlatform : ISocialPlatform, ILocalUser {
	public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
	public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }
	public ILocalUser localUser => this;
	public bool authenticated => false;
	public void Authenticate(Action<bool> callback) => callback(false);
	public void SignOut() {}
	public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback(false);
	public void ReportScore(long score, string board, Action<bool> callback) => callback(false);
	public void ShowAchievementsUI() {}
	public void ShowLeaderboardUI() {}
}
}
