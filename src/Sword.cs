/*
 * Applies a sword's hits to what it touches. A living ninja other than the owner is cut into
 * pieces and killed, and the owner scores its sword size. A little green piece dies credited to
 * the owner, a big green piece and a walking tree take damage.
 */
using UnityEngine;

public class Sword : MonoBehaviour {

	private Ninja ownerNinja;
	private Ninja collidedNinja;
	private Vector3 pieceDirection;

	private void OnEnable(){
		// Assumes the sword sits three levels below its Ninja in the hierarchy.
		ownerNinja = transform.parent.parent.parent.GetComponent<Ninja>();
	}

	private void OnTriggerEnter2D(Collider2D other){
		if (other.CompareTag("Ninja") && !other.gameObject.GetComponent<Ninja>()) {
			// A tagged collider without its own Ninja is a child part, so the Ninja comes from its
			// parent.
			collidedNinja = other.transform.parent.GetComponent<Ninja>();
			// Skips dead ninjas and the sword's own owner.
			if(!collidedNinja.isDead && collidedNinja != ownerNinja){
				pieceDirection = collidedNinja.transform.position - transform.position;
				// The victim's sword collider is disabled before it dies, so it can no longer hit
				// anything.
				collidedNinja.swordCollider.enabled = false;
				collidedNinja.divideIntoPieces(pieceDirection.normalized);
				ownerNinja.gainScore(collidedNinja.swordSize, true);
				collidedNinja.die(ownerNinja.transform.position);
			}
		}else if(other.CompareTag("LittleGreenPiece") && other.gameObject.GetComponent<LittleGreenPiece>()){
			other.gameObject.GetComponent<LittleGreenPiece>().die(ownerNinja, true);
		}else if(other.CompareTag("BigGreenPiece") && other.gameObject.GetComponent<BigGreenPiece>()){
			other.gameObject.GetComponent<BigGreenPiece>().TakeDamage(ownerNinja);
		}else if(other.CompareTag("Tree") && other.gameObject.GetComponent<WalkingTree>()){
			pieceDirection = other.transform.position - transform.position;
			other.gameObject.GetComponent<WalkingTree>().TakeDamage(pieceDirection.normalized);
		}
	}
}
