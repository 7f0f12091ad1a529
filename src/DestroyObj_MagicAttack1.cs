/*
 * Counts timer down by each frame's delta time, destroying its GameObject at zero.
 */
using UnityEngine;

public class DestroyObj_MagicAttack1 : MonoBehaviour {
	//Particleの寿命
	public float timer=0.5f;//Particle生存時間（時間達成条件
	void Start ()
	{

	}
	
	void Update () {
		//Particleの寿命終わったら、Effectの破壊
		timer -= Time.deltaTime;
		if (timer <= 0) {
			//消去
			Destroy (this.gameObject);
		}
	}
}
