/*
 * Shows a floating number as one quad per character, each quad's material offset into a 4-by-4
 * glyph sheet, with an optional word label above it. Show picks a material by event type, spawns
 * the digit objects and records each one's position, scale and material in parallel lists. It then
 * sets the popup's scale and lifetime, stamps the start time and calls Move once. Update calls
 * Move each frame while isMoving is set. Move turns the time since the stamp into a 0-to-1
 * progress, animates and fades the digits, and destroys the popup once progress passes 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DamagePopup : MonoBehaviour {
	
	/// <summary>
	/// These lists are parallel: index i in each refers to the same digit. They are only appended
	/// to, never cleared.
	/// </summary>
	private List<GameObject>    gos = new List<GameObject>();
	private List<Transform>     goTransforms = new List<Transform>();
	private List<Material>      goMaterials = new List<Material>();
	
	private List<Vector3>       startPositions = new List<Vector3>();
	private List<Vector3>       startScales    = new List<Vector3>();
	
	/// <summary>
	/// Index 0 tints the "Slime Shield!" label. No other entry is read in this class.
	/// </summary>
	public static Color[] Colors = new Color[] {
		new Color(0.7372549f, 0.9254902f, 0f, 1f),
		new Color(0.49803921568627450980392156862745f, 0.49803921568627450980392156862745f, 0.49803921568627450980392156862745f, 0.1764706f),
		new Color(0.49803921568627450980392156862745f, 0.49803921568627450980392156862745f, 0.49803921568627450980392156862745f, 0.47058824f),
		new Color(0.49803921568627450980392156862745f, 0.49803921568627450980392156862745f, 0.49803921568627450980392156862745f, 1f)
	};
	
	private float timestamp;
	/// <summary>
	/// Lifetime in seconds that Move divides by. Show lowers it to 1 for DoT and HoT.
	/// </summary>
	public float duration = 2;
	
	private bool isCritical;
	
	private bool isMoving;
	private static float spacing = 0.3f;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (isMoving)
			Move();
	}
	
	/// <summary>
	/// With spacing2 at half of spacing, digit x positions are centred on zero. For three
	/// characters, x is -0.3, 0 and 0.3.
	/// </summary>
	private static float spacing2 = 0.15f;
	
	/// <summary>
	/// When set, the fade exponent drops from 20 to 5, so small print fades out earlier.
	/// </summary>
	private bool isSmallPrint;
	
	private Transform childTransform;
	
	public void Show(SolverResult r, int amount, BoardSide targetSide) {
		
		Assets assets = Assets.GetInstance();
		string text = amount.ToString();
		
		GameObject prefab = assets.gamePrefabDamageChar;
		// The material stays null if the event type is none of the four handled below.
		Material material = null;
		
		if (r.eventType == ResultEventTypes.Damage) {
			if (r.isCritical) {
				material = assets.m_Critical;
			} else {
				material = assets.m_Damage;
			}
		}
		else if (r.eventType == ResultEventTypes.Heal) {
			material = assets.m_Heal;
			text = "+" + text;
		}
		else if (r.eventType == ResultEventTypes.HoT) {
			material = assets.m_HoT;
			text = "+" + text;
		}
		else if (r.eventType == ResultEventTypes.DoT) {
			material = assets.m_DoT;
		}
		
		isCritical = r.isCritical;
		
		// At most one label is made, checked in this priority: immune, absorbed, slime shield,
		// critical.
		if (r.isImmune) {
			GameObject immune = (GameObject)Instantiate(Assets.GetInstance().gamePrefabDamageLabel);
			UILabel label = immune.transform.Find("Label").GetComponent<UILabel>();
			label.text = "Immune!";
			immune.transform.localPosition = new Vector3(0,0.93f,0);
			immune.transform.SetParent(transform);
		}
		else if (r.isAbsorbed) {
		GameObject immune = (GameObject)Instantiate(Assets.GetInstance().gamePrefabDamageLabel);
			UILabel label = immune.transform.Find("Label").GetComponent<UILabel>();
			label.text = "Resist!";
			immune.transform.localPosition = new Vector3(0,0.93f,0);
			immune.transform.SetParent(transform);
		}
		else if (r.isSlimeNerfed) {
			GameObject immune = (GameObject)Instantiate(Assets.GetInstance().gamePrefabDamageLabel);
			UILabel label = immune.transform.Find("Label").GetComponent<UILabel>();
			label.text = "Slime Shield!";
			label.color = Colors[0];
			immune.transform.localPosition = new Vector3(0,0.93f,0);
			immune.transform.SetParent(transform);
		}
		else if (r.isCritical) {
			GameObject immune = (GameObject)Instantiate(Assets.GetInstance().gamePrefabDamageLabel);
			UILabel label = immune.transform.Find("Label").GetComponent<UILabel>();
			label.text = "Critical!";
			immune.transform.localPosition = new Vector3(0,0.93f,0);
			immune.transform.SetParent(transform);
		}
		
		char[] chars = text.ToCharArray();
		for (int i = 0; i < chars.Length; i++) {
			char c = chars[i];
			
			// A character's position in this array is its cell in the glyph sheet. A character not
			// listed gives index -1.
			char[] allChars = new char[] {'1','2','3','4','5','6','7','8','9','0','!','+'};
			int index = Array.IndexOf(allChars, c);
			GameObject go = Instantiate(prefab);
			go.name = "digit_" + index;
			go.transform.SetParent(transform);
			go.GetComponent<Renderer>().material = material;
			Material m = go.GetComponent<Renderer>().material;
			
			// The column is index % 4 and the row counts down from the top. For '0', index 9 gives
			// offset (0.25, 0.25). The 0.25 window is one cell.
			m.SetVector("_Offset", new Vector4((index % 4) / 4.0f, 0.75f - Mathf.Floor(index / 4.0f)/4.0f, 0, 0));
			m.SetVector("_Window", new Vector4(0.25f, 0.25f, 0,  0));
			go.GetComponent<Renderer>().material = m;
			
			// The tiny negative z per digit puts each later digit slightly in front of the
			// previous one.
			Vector3 position = new Vector3(i*spacing - (chars.Length-1) * spacing2, 0, -0.0001f*(i));
			
			go.transform.localPosition = position;
			
			startPositions.Add(go.transform.localPosition);
			startScales.Add(go.transform.localScale);
			
			gos.Add(go);
			goTransforms.Add(go.transform);
			goMaterials.Add(go.GetComponent<Renderer>().sharedMaterial);
		}
		
		if (r.eventType == ResultEventTypes.DoT || r.eventType == ResultEventTypes.HoT) {
			transform.localScale = new Vector3(0.66f, 0.66f, 0.66f);
			isSmallPrint = true;
			duration = 1f;
		} else if (r.isCritical) {
			transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		} else {
			transform.localScale = new Vector3(1f, 1f, 1f);
		}
		
		timestamp = Time.realtimeSinceStartup;
		isMoving = true;
		Move();
	}
	
	public void Move() {
		
		// This is absolute time, not elapsed time. The bounce below uses it as its wave phase.
		float elapsed = Time.realtimeSinceStartup;
		
		// t runs 0 to 1 over the duration. t2 is a cubic decay from 1 to 0. t4 drives the alpha
		// fade. t5 ramps the colour from black to white.
		float t = (elapsed - timestamp) / duration;
		float t2 = (float)Math.Pow(1f - t, 3);
		// A high exponent holds alpha near 1 until late. At t = 0.8, the exponent 20 gives about
		// 0.012 while 5 gives about 0.33.
		float t4 = (float)Math.Pow(t, isSmallPrint ? 5.0f : 20.0f);
		float t5 = (float)Math.Pow(t, 5f);
		
		if (isCritical) {
			Vector3 p = Vector3.zero;
			for (int i = 0; i < gos.Count; i++) {
				GameObject go = gos[i];
				Transform tf = goTransforms[i];
				
				Material m = goMaterials[i];
				
				float delay = (float)i/(float)gos.Count;
				
				Vector3 position = tf.localPosition;
				Vector3 scale    = tf.localScale;
				
				// Each digit's pulse starts 0.1 later than the previous one. Size follows a sine
				// arc that peaks at 1.3 when amt is 0.5. Scaling is applied only while t - i*0.1
				// is at most 0.2.
				float amt = Mathf.Clamp01(t * 5f - i*0.1f);
				if (t - i*0.1f <= 0.2f) {
					float size = 1f + Mathf.Sin(amt * (float)Math.PI)*0.3f;
					tf.localScale = new Vector3(size, size, size);
					position.x = startPositions[i].x * size * 0.9f;
					tf.localPosition = position;
				}
				
				float x = 1f * t5;
				m.color = new Color(x, x, x, 1-t4);
			}
		} else {
			foreach (GameObject go in gos) {
				Vector3 position = go.transform.localPosition;
				// Each digit bounces by |sin| at up to 0.25 units. The x term staggers the phase
				// into a ripple, and t2 damps the bounce to zero by the end.
				position.y = Mathf.Abs(Mathf.Sin((elapsed+position.x*2f)*10f)*0.25f*t2);
				go.transform.localPosition = position;
				Material m = go.GetComponent<Renderer>().sharedMaterial;

				float x = 1f * t5;
				m.color = new Color(x, x, x, 1-t4);
			}
		}
		
		// Once past the duration, the popup removes its whole game object and with it the digits
		// parented to it.
		if (t > 1) {
			isMoving = false;
			Destroy(gameObject);
			Destroy(this);
		}
		
	}
}
