/// <summary>
/// Shared card and hand animation timings (seconds) and speeds (units or degrees per second).
/// </summary>
public class AnimationManager
{
	public static float CardMoveSpeed = 40f;
	public static float CardDealSpeed = 30f;
	public static float CardRotateSpeed = 720f;
	public static float CardFlipSpeed = 900f;
	public static float HandRotateTime = 0.25f;
	public static float CardShowTime = 0.4f;
	public static float CardHideTime = 0.3f;
}
