// Stands in for the Skillz SDK types (namespace SkillzSDK) the project uses.
namespace SkillzSDK {
	public enum Environment { Production }

	public class Match {
		public bool? IsCash;
		public float? EntryCash;
		public int? EntryPoints;
	}

	public class Player { }

	public interface SkillzMatchDelegate {
		void OnMatchWillBegin(Match matchInfo);
		void OnSkillzWillExit();
	}
}
