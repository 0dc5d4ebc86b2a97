/*
 * These are bit flags: 7 sets bits 1, 2 and 4, so it covers every other member.
 */
namespace Spine {
	[System.Flags]
	public enum TransformMode {
		Normal = 0,
		OnlyTranslation = 7,
		NoRotationOrReflection = 1,
		NoScale = 2,
		NoScaleOrReflection = 6
	}
}
