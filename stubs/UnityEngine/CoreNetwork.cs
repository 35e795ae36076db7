// Stands in for Unity's UnityWebRequest, WWW and WWWForm. There is no network here: every request ends at
// once with a network error.
namespace UnityEngine {
	public class WWWForm { }

	public class WWW : CustomYieldInstruction {
		public WWW(string url) { }

		public override bool keepWaiting { get { return false; } }
		public string error { get { return "no network"; } }
		public byte[] bytes { get { return new byte[0]; } }
		public Texture2D texture { get { return null; } }
		public void LoadImageIntoTexture(Texture2D texture) { }
	}
}

namespace UnityEngine.Networking {
	public class UnityWebRequest {
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get { return false; } }
		public string error { get; private set; }
		public DownloadHandler downloadHandler { get; } = new DownloadHandler();

		/// <summary>
		/// This ignores uri and formData, unlike Unity, which builds a POST request from them.
		/// </summary>
		public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest(); }

		public UnityWebRequestAsyncOperation SendWebRequest() {
			isNetworkError = true;
			error = "no network";
			return new UnityWebRequestAsyncOperation();
		}
	}

	public class DownloadHandler {
		public string text { get { return ""; } }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation { }
}
