/*
 * Returns a hard-coded version string from a static method; instances hold no state.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class SkillzUnityVersion {
	public SkillzUnityVersion () {}

	public static string VersionString(){
		return "22.0.16";
	}
}
