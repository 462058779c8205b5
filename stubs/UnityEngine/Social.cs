// Stand-in for the engine's Social API: the active platform, and a local one that never signs in.
// A sign-in service is not rebuilt here: every report calls back with false.
using System;

namespace UnityEngine.SocialPlatforms {
public interface ILocalUser {
	bool authenticated { get; }
	void Authenticate(Action<bool> callback);
}
public interface ISocialPlatform {
	ILocalUser localUser { get; }
	void ReportProgress(string achievementID, double progress, Action<bool> callback);
	void ReportScore(long score, string board, Action<bool> callback);
	void ShowAchievementsUI();
	void ShowLeaderboardUI();
}
}

namespace UnityEngine {
using UnityEngine.SocialPlatforms;

public static class Social {
	static ISocialPlatform active;
	public static ISocialPlatform Active { get { return active ?? (active = new Local()); } set { active = value; } }
	public static ILocalUser localUser => Active.localUser;
	public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
	public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
	public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
	public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();

	class Local : ISocialPlatform, ILocalUser {
		public ILocalUser localUser => this;
		public bool authenticated => false;
		public void Authenticate(Action<bool> callback) => callback(false);
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback(false);
		public void ReportScore(long score, string board, Action<bool> callback) => callback(false);
		public void ShowAchievementsUI() {}
		public void ShowLeaderboardUI() {}
	}
}
}
