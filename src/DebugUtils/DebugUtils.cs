/*
 * Debugging helpers. Logger switches Unity's global logger on or off and prints tagged messages.
 * Stats measures frames per second over short real-time windows and shows the value in a Text or
 * an OnGUI label. VelocityIndicator draws its parent's velocity as two axis lines with numeric
 * labels.
 */
namespace DebugUtils
{
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.EventSystems;

	public static class Logger
	{
		/// <summary>
		/// Changes the global logger, so every Debug.Log call is affected, not only Print.
		/// </summary>
		public static bool Enable {
			get { return Debug.unityLogger.logEnabled; }
			set { Debug.unityLogger.logEnabled = value; }
		}

		public static void Print (string tag, string msg)
		{
			// A tag "UI" with the message "open" prints as "[UI]: open".
			Debug.Log (string.Format ("[{0}]: {1}", tag, msg));
		}
	}



	public class Stats : MonoBehaviour
	{

		/// <summary>
		/// Seconds of real time between FPS recalculations.
		/// </summary>
		public float UpdateInterval = 0.25F;
		public Text m_Text;

		float _lastInterval;
		int _frames;
		float _fps;

		// Styles
		GUIStyle bgStyle = null;
		GUIStyle labelStyle = null;

		void Start ()
		{
			MakeStyles();
			_lastInterval = Time.realtimeSinceStartup;
			_frames = 0;
		}

		void OnGUI ()
		{
			if (m_Text != null) {
				// The Text shows two decimals, while the OnGUI label rounds to a whole number.
				m_Text.text = "FPS:" + _fps.ToString ("f2");
			} else {
				GUILayout.BeginVertical (bgStyle);
				GUILayout.Label ("FPS: " + Mathf.RoundToInt (_fps), labelStyle);
				GUILayout.EndVertical ();
			}
		}

		void Update ()
		{
			++_frames;
			float timeNow = Time.realtimeSinceStartup;
			// Uses real time, so timeScale has no effect. For example, 16 frames counted over 0.26
			// s gives about 61.5 FPS.
			if (timeNow > _lastInterval + UpdateInterval) {
				_fps = _frames / (timeNow - _lastInterval);
				_frames = 0;
				_lastInterval = timeNow;
			}
		}

		void MakeStyles()
		{
			labelStyle = new GUIStyle ();
			labelStyle.fontSize = 50;
			labelStyle.normal.textColor = Color.white;
			
			// A 1×1 white texture at 40% alpha, stretched behind the label as its background.
			Texture2D bgImage = new Texture2D (1, 1, TextureFormat.RGBA32, false);
			bgImage.SetPixel (0, 0, new Color (1.0f, 1.0f, 1.0f, 0.4f));
			bgImage.Apply ();

			bgStyle = new GUIStyle ();
			bgStyle.normal.background = bgImage;
		}
	}

	public class VelocityIndicator : MonoBehaviour
	{
		const int AXIS_X = 0;
		const int AXIS_Y = 1;
		const float SCALE = 0.1f;

		Rigidbody2D rb;

		LineRenderer[] lines;
		TextMesh[] texts;

		Vector2 previousPos;

		/// <summary>
		/// Uses the Rigidbody2D velocity when there is one; otherwise it divides the parent's
		/// movement since the last frame by deltaTime.
		/// </summary>
		Vector2 vel {
			get {
				if (rb != null) {
					return rb.velocity;
				} else {
					return (new Vector2 (transform.parent.position.x, transform.parent.position.y) - previousPos) / Time.deltaTime;
				}
			}
		}

		void Awake ()
		{
			// Expects children "X" and "Y" that each hold a LineRenderer, with a "Text" child
			// holding a TextMesh.
			lines = new LineRenderer[]{ transform.Find ("X").GetComponent<LineRenderer> (),
				transform.Find ("Y").GetComponent<LineRenderer> (),
			};

			texts = new TextMesh[]{ transform.Find ("X/Text").GetComponent<TextMesh> (),
				transform.Find ("Y/Text").GetComponent<TextMesh> (),
			};

			previousPos = transform.parent.position;
		}

		void Start ()
		{
			rb = GetComponentInParent<Rigidbody2D> ();
		}
		// Update is called once per frame
		void LateUpdate ()
		{
			if (vel.magnitude > 0) {
				lines [AXIS_X].SetPositions (new Vector3[] { new Vector3 (0, 0, 0) * SCALE, new Vector3 (vel.x, 0, 0) * SCALE });
				lines [AXIS_Y].SetPositions (new Vector3[] { new Vector3 (0, 0, 0) * SCALE, new Vector3 (0, vel.y, 0) * SCALE });

				texts [AXIS_X].text = vel.x.ToString ();
				texts [AXIS_Y].text = vel.y.ToString ();
			}
			// Updated after drawing, so the next frame's fallback velocity covers exactly one
			// frame of movement.
			previousPos = transform.parent.position;
		}
	}
}
