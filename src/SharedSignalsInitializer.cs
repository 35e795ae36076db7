/*
 * Registers the common signal set on Start, once only, and only when the active config is
 * Freecell.
 */
using UnityEngine;

using SimpleSignals;

public class SharedSignalsInitializer : MonoBehaviour {

	void Start() {
		if (!GlobalContext.IsSignalsRegistered) {
			var gameConfig = AppModel.ActiveConfig;

			if (gameConfig == AppModel.GameConfig.Freecell) {
				GlobalContext.RegisterSignals(new SignalContextCommon());
			}
		}
	}

	void Update() {
	}
}
