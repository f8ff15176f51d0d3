using UnityEngine;

public class GameEngineSafeArea {
	/// <summary>
	/// The screen's safe area, expressed in a 1136 x 640 reference space (the full screen gives (0, 0,
	/// 1136, 640)).
	/// </summary>
	public static Rect GetSafeArea() {
		var x = Screen.safeArea.x;
		var y = Screen.safeArea.y;
		var w = Screen.safeArea.width;
		var h = Screen.safeArea.height;

		x = GameEngineMath.ScaleValueWithSource( x, 0, Screen.width, 0, 1136 );
		w = GameEngineMath.ScaleValueWithSource( w, 0, Screen.width, 0, 1136 );
		y = GameEngineMath.ScaleValueWithSource( y, 0, Screen.height, 0, 640 );
		h = GameEngineMath.ScaleValueWithSource( h, 0, Screen.height, 0, 640 );

		return new Rect( x, y, w, h );
	}
}
