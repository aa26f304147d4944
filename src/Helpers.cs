/*
 * Static helpers: one scales a color's hue, saturation and value by separate factors, and a nested
 * pair turns any type that DataContractSerializer can handle into a Base64 string and back again.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;

public class Helpers : MonoBehaviour {

	public static Color ModifyColor (Color color, float hue = 1f, float saturation = 1f, float value = 1f) {
		float h, s, v;
		Color.RGBToHSV (color, out h, out s, out v);
		// Each factor multiplies its own channel, so ModifyColor(c, value: 0.5f) keeps hue and
		// saturation and halves the brightness.
		color = Color.HSVToRGB (hue * h, saturation * s, value * v);
		return color;
	}

	public static class BinaryFormatterExtensions {
		public static string SerializeToString<T> (T value) {
			DataContractSerializer serializer = new DataContractSerializer (typeof(T));
			using (MemoryStream stream = new MemoryStream ()) {
				serializer.WriteObject (stream, value);
				stream.Flush ();
				return Convert.ToBase64String (stream.ToArray ());
			}
		}

		public static T DeserializeFromString<T> (string data) {
			DataContractSerializer serializer = new DataContractSerializer (typeof(T));
			// FromBase64String throws a FormatException on text that isn't Base64.
			byte[] bytes = Convert.FromBase64String (data);
			using (MemoryStream stream = new MemoryStream (bytes)) {
				return (T)serializer.ReadObject (stream);
			}
		}
	}
}
