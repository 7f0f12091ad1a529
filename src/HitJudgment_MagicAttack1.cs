using UnityEngine;

public class HitJudgment_MagicAttack1 : MonoBehaviour {

	public GameObject ImpactEffect1;
	/// <summary>
	/// Any trigger contact spawns the impact effect here and destroys this object.
	/// </summary>
	void OnTriggerEnter(Collider col)
	{
		//Effectの生成
		GameObject impactInstance = Instantiate( ImpactEffect1, this.transform.position, Quaternion.identity ) as GameObject;//Instantiateで生成
		//this instance gameobject effect destroyed.
		Destroy(this.gameObject);//thisインスタンスのGameobjectを消去
	}
}
