/*
 * Enums naming material property kinds and texture animation modes: scroll, scale, flipbook.
 */
using UnityEngine;

namespace MaterialMotion {
	public enum MotionPropertyType
	{
		Color,
		Vector,
		Float,
		Range,
		TexEnv,
	}

	public enum TextureMotionType
	{
		scroll = 0,
		scale,
		flipbook
	}

} // namespace MaterialMotion
