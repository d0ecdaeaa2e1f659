/*
 * Tracks one slime on a board cell with 0 to 3 hp, shown by a prefab whose mesh color is picked
 * from Colors by hp. Init creates the object and material, so it must run before Damage or
 * UpdateHPGO. Damage shakes the mesh and updates the color only while hp stays above 0; removing
 * the slime is left to the caller through Destroy.
 */
using UnityEngine;

public class Slime {

	public int hp;

	public Cell cell;

	public GameObject go;

	/// <summary>
	/// One gray at rising alpha, indexed by hp: 0 is transparent and 3 is opaque.
	/// </summary>
	public static Color[] Colors = {new Color (0.498039f, 0.498039f, 0.498039f, 0), new Color (0.498039f, 0.498039f, 0.498039f, 0.1764706f), new Color (0.498039f, 0.498039f, 0.498039f, 0.4705882f), new Color (0.498039f, 0.498039f, 0.498039f, 1)};

	private Material mat;

	private Frame frame;

	public Slime(Frame frame) {
		this.frame = frame;
	}

	public void Init(Cell cell, int hp) {
		this.cell = cell;

		// Caps hp at 3, the highest index in Colors.
		if (hp > 3)
			hp = 3;

		this.hp = hp;

		// instantiate prefab
		go = (GameObject)GameObject.Instantiate (Assets.GetInstance ().gamePrefabSlime);

		GameObject hpGo = go.transform.Find ("hpGO").gameObject;
		// The hp object is hidden, so hp shows only through the mesh color.
		hpGo.SetActive (false);

		Renderer rend = go.transform.Find ("slimeMeshGO").GetComponent<Renderer> ();
		mat = rend.material;

		frame.AddChild (go);

		UpdateHPGO ();
	}

	public void Destroy() {
		GameObject.Destroy(go);
		go = null;

		cell = null;

		frame = null;
	}

	public void Damage(int damage) {
		hp -= damage;

		if (hp > 0) {
			GameObject rendGO = go.transform.Find ("slimeMeshGO").gameObject;
			SimpleShake shake = rendGO.GetComponent<SimpleShake> ();
			// Both rotation amplitudes fall between 0.04 and 0.17.
			float rotZ = 0.04f + Random.value * 0.13f;
			float rotX = 0.04f + Random.value * 0.13f;
			shake.Init (Vector3.zero, 15, 15, rotZ, rotX, 0.6f, AnimationRules.Oneshot);

			UpdateHPGO ();
		}
	}

	public void UpdateHPGO() {
		mat.color = Colors[hp];
	}

}
