/*
 * Shows the image for one generation, scales to 2x and back, and rises 300 units over one second.
 * It then calls Delete from Phone_Object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class LevelupEffect : Phone_Object {

	public Image[]		images;

	public void Temp() {
		DrawLevelup( 1 );
	}

	public void DrawLevelup( int generation ) {
		for( int i = 0; i < images.Length; ++i ) {
			images[i].gameObject.SetActive( false );
		}
		// Turns a 1-based generation into an index clamped to the array: 3 gives 2, and 0 or less
		// gives 0.
		--generation;
		generation = Mathf.Min( Mathf.Max( generation, 0 ), images.Length - 1 );
		images[generation].gameObject.SetActive( true );

		transform.DOScale( new Vector3( 2.0f, 2.0f, 2.0f ), 0.3f ).OnComplete( () => {
			transform.DOScale( Vector3.one, 0.5f );
		} );

		transform.DOLocalMoveY( transform.localPosition.y + 300.0f, 1.0f ).OnComplete( () => {
			Delete();
		} );

	}
}
