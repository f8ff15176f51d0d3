using UnityEngine;

public class GameEngineSafeArea {
	/// <summary>
	/// Always the full screen, expressed in a 1136 x 640 reference space, so it yields (0, 0, 1136,
	/// 640).
	/// </summary>
	public static Rect GetSafeArea() {
		var x = 0.0f;
		var y = 0.0f;
		var w = Screen.width * 1.0f;
		var h = Screen.height * 1.0f;

		x = GameEngineMath.ScaleValueWithSource( x, 0, Screen.width * 1.0f, 0, 1136 );
		w = GameEngineMath.ScaleValueWithSource( w, 0, Screen.width * 1.0f, 0, 1136 );
		y = GameEngineMath.ScaleValueWithSource( y, 0, Screen.height * 1.0f, 0, 640 );
		h = GameEngineMath.ScaleValueWithSource( h, 0, Screen.height * 1.0f, 0, 640 );

		return new Rect( x, y, w, h );
	}
}
