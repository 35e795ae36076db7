// Stands in for Sirenix Odin Inspector: the inspector attributes, enums and ValueDropdownList the project uses; they carry no behaviour.
using System;
using System.Collections.Generic;

namespace Sirenix.OdinInspector {
	/// <summary>
	/// Only Left is defined here; Odin also defines Centered, Right and Split.
	/// </summary>
	public enum TitleAlignments { Left }
	/// <summary>
	/// Only Large is defined here; Odin also has Small, Medium and Gigantic.
	/// </summary>
	public enum ButtonSizes { Large }

	public class FoldoutGroupAttribute : Attribute {
		public FoldoutGroupAttribute(string groupName, int order = 0) { }
	}

	public class TitleAttribute : Attribute {
		public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left, bool horizontalLine = true, bool bold = true) { }
	}

	public class TitleGroupAttribute : Attribute {
		public TitleGroupAttribute(string title) { }
	}

	public class ButtonAttribute : Attribute {
		public ButtonAttribute() { }
		public ButtonAttribute(ButtonSizes size) { }
	}

	public class HorizontalGroupAttribute : Attribute {
		public HorizontalGroupAttribute(string group) { }
	}

	public class LabelWidthAttribute : Attribute {
		public LabelWidthAttribute(float width) { }
	}

	public class LabelTextAttribute : Attribute {
		public LabelTextAttribute(string text) { }
	}

	public class HideLabelAttribute : Attribute { }

	public class ValueDropdownAttribute : Attribute {
		public ValueDropdownAttribute(string memberName) { }
	}

	public struct ValueDropdownItem<T> {
		public string Text;
		public T Value;
	}

	public class ValueDropdownList<T> : List<ValueDropdownItem<T>> {
		public void Add(string text, T value) {
			Add(new ValueDropdownItem<T> { Text = text, Value = value });
		}
	}
}
