// Stands in for Unity's AnimationCurve as EaseInOut makes it: two keys with flat tangents, a
// smooth step between them, held at the end values outside.
namespace UnityEngine
{
	public class AnimationCurve
	{
		float timeStart, valueStart, timeEnd, valueEnd;

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) {
			return new AnimationCurve { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd };
		}

		public float Evaluate(float time) {
			float t = Mathf.Clamp01((time - timeStart) / (timeEnd - timeStart));
			return valueStart + (valueEnd - valueStart) * t * t * (3 - 2 * t);
		}
	}
}
