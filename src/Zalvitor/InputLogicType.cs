namespace Zalvitor
{
	/// <summary>
	/// Which input handler an exercise uses: ETap for ExerciseTapInput, ESingleTap for
	/// ExerciseSingleTapInput.
	/// </summary>
	public enum InputLogicType
	{
		ETap,
		ESingleTap
	}
}
