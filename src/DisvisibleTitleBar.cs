using UnityEngine;
using System.Runtime.InteropServices;

namespace LORNEREX
{
	/// <summary>
	/// 勝手にウインドウサイズが戻ってしまうので
	/// タイトルバーを消して見た目上ウインドウサイズを調整できるようにする。
	/// </summary>
	public class DisvisibleTitleBar : MonoBehaviour
	{
		/// <summary>
		/// Window handle stored as a 32-bit int, matching the int-typed user32 imports below.
		/// </summary>
		private int handle;
 
		// Windowのプロパティ情報を取得するためのウインドウネーム
		// Projectの設定に依存しています（Window name)
		private const string WINDOW_NAME = "BUBBLE_BOBBLE_4_FRIENDS";
 
		// GetWindowLongで使用する識別名
		//  GWL_STYLE ウインドウスタイルの情報を指定するときに使用
		private const int GWL_STYLE = -0x10;
 
		// GetWindowLongで使用する識別名
		// GWL_STYLEに対して指定することで特定のスタイルを設定、取得できるようになる
		private const int WS_BORDER = 0x00800000; // ウィンドウに薄い境界線がある
		/// <summary>
		/// WS_CAPTION is exactly these two bits, 0x00800000 | 0x00400000 = 0x00C00000.
		/// </summary>
		private const int WS_DLGFRAME = 0x00400000; // ウィンドウに２重の境界線がある
		private const int WS_CAPTION = WS_BORDER | WS_DLGFRAME; // WS_BORDER と WS_DLGFRAME がある
 
		// SetWindowPos で使用する識別名
		private const int HWND_TOP = 0; // 最上位に置く
		private const uint SWP_NOSIZE = 0x0001; // サイズを無視する (cx, cy は無視する)
		private const uint SWP_NOMOVE = 0x0002; // 位置を無視する (X, Y は無視する)
		/// <summary>
		/// Without this flag the non-client area is not recalculated, and the style change would
		/// not show until something else redrew the frame.
		/// </summary>
		private const int SWP_FRAMECHANGED = 0x0020; // ウィンドウにSWM_NCCALCSIZEメッセージを送る
		private const int SWP_SHOWWINDOW = 0x0040; // ウィンドウを表示する
 
		// 指定した名前(*WINDOW_NAME*)のウインドウのハンドルを取得する
		[DllImport("user32.dll")]
		public static extern int FindWindow(string className, string windowName);
 
		// 指定したウィンドウの情報を取得する
		[DllImport("user32.dll")]
		private static extern uint GetWindowLong(int hWnd, int nIndex);
 
		// 指定したウィンドウに対して情報を設定する
		[DllImport("user32.dll")]
		private static extern uint SetWindowLong(int hWnd, int nIndex, uint dwNewLong);
 
		// 指定したウィンドウにプロパティを設定する
		[DllImport("user32.dll")]
		private static extern int SetWindowPos(int hwnd, int hwndInsertAfter, int x, int y, int cx, int cy, uint uFlags);
 
		// static化
		private static DisvisibleTitleBar _instance;
		/// <summary>
		/// Points at the first instance that ran Awake. Later duplicates are destroyed and never
		/// replace it.
		/// </summary>
		public static DisvisibleTitleBar Instance
		{
			get
			{
				return _instance;
			}
		}
 
		void Awake()
		{
			// Unity's overloaded bool test treats a destroyed instance as false, so a new instance
			// can take over after the first one is destroyed.
			if (! _instance)
			{
				_instance = this;
			}
			else
			{
				Destroy(gameObject);
			}
		}
 
		// Start is called before the first frame update
		void Start()
		{
		}

		/// <summary>
		/// Looks up the window by its title only, with a null class name, so the title must match
		/// WINDOW_NAME.
		/// </summary>
		public void SetDisvisibleTitleBar(){
			//ハンドルをWindowのプロパティ情報から取得
			handle = FindWindow(null, WINDOW_NAME);
			// 取得したハンドルからウインドウスタイルの情報を取得
			uint winStyleValue = GetWindowLong(handle, GWL_STYLE);
			// その情報に対して余白情報（Border）とキャプション情報（Caption）を除去して再設定
			SetWindowLong(handle, GWL_STYLE, winStyleValue ^ WS_CAPTION);
			// 変更したプロパティを実際のウインドウに反映させる
			SetWindowPos(handle, HWND_TOP, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_FRAMECHANGED | SWP_SHOWWINDOW);
		}
	}
}
