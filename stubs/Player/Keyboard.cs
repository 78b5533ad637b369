// Stand-in for the device keyboard: types text into a view's input field or label, as the user would before tapping.
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GamePlayer
{
	public static class Keyboard
	{
		// "Type.field=text": the field (a UIInput or UILabel; a slider dragged to a value) of the first active object of that type now holds text.
		public static void Type(string typeDotFieldIsText)
		{
			var eq = typeDotFieldIsText.IndexOf('=');
			var dot = typeDotFieldIsText.LastIndexOf('.', eq);
			var type = Placeholders.GameType(typeDotFieldIsText.Substring(0, dot));
			if (type == null) throw new ArgumentException("no type " + typeDotFieldIsText.Substring(0, dot));
			var name = typeDotFieldIsText.Substring(dot + 1, eq - dot - 1);
			var text = typeDotFieldIsText.Substring(eq + 1);
			var field = Placeholders.Field(type, name);
			if (field == null) throw new ArgumentException("no field " + typeDotFieldIsText.Substring(0, eq));
			var target = Object.FindObjectOfType(type);
			if (target == null) throw new InvalidOperationException("no active " + type.Name + " to type into");
			Console.WriteLine("[player] type " + typeDotFieldIsText);
			var box = field.GetValue(target);
			if (box is UIInput) ((UIInput)box).value = text;
			else if (box is UILabel) ((UILabel)box).text = text;
			else if (box is UIProgressBar) ((UIProgressBar)box).value = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
			else throw new ArgumentException(field.Name + " is no input field");
		}
	}
}
