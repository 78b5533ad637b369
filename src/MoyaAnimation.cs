using UnityEngine;
using System.Collections.Generic;

public class MoyaAnimation : MonoBehaviour {


	// Change the distance of one frame.
	[SerializeField] float speed_x = 0.05F;

	// Number of copies moving right
	[SerializeField] int detail_right_objs = 5;

	// Number of copies moving left
	[SerializeField] int detail_left_objs = 5;

	// What is the maximum position to spread?
	[SerializeField] float range_x = 10f;
	[SerializeField] float range_y = 7f;

	// Maximum scale of a copy
	[SerializeField] float range_scale = 10f;

	// Minimum alpha of a copy
	[SerializeField] float range_alpha_min = 0.2f;

	// Maximum alpha of a copy
	[SerializeField] float range_alpha_max = 0.8f;

	// Animated object

	[SerializeField] GameObject anime_obj_parent;
	[SerializeField] GameObject anime_obj;

	// Copies created for the animation and their count

	List<GameObject> detail_game_objs = new List<GameObject>();
	int max_detail_game_objs;

	// This current position of the copy (x, y)

	List<float> now_positions_x = new List<float>();
	List<float> now_positions_y = new List<float>();

	// Distance of each copy relative to the field edge (above 1 means outside)
	List<float> border_lines = new List<float>();

	// How large the distance is outside the display frame
	[SerializeField] float field_deadline = 10f;



	/// <summary>
	/// Makes right-moving and left-moving copies, with random position, scale and alpha; the
	/// right-moving copies come first in the lists, which MapDetailMove relies on.
	/// </summary>
	public void DetailObj()
	{
	    max_detail_game_objs = detail_right_objs + detail_left_objs; 
		for( int i = 0; i < max_detail_game_objs; i++ )
		{
			float new_pos_x = Random.Range( -range_x, range_x );
			float new_pos_y = Random.Range( -range_y, range_y );

			float new_scale = Random.Range( 1f, range_scale );

			float new_alpha = Random.Range( range_alpha_min, range_alpha_max );

			now_positions_x.Add( new_pos_x );
			now_positions_y.Add( new_pos_y );

			border_lines.Add( 0 );

			detail_game_objs.Add( Instantiate( anime_obj, 
		                          new Vector3( now_positions_x[i], now_positions_y[i], 0 ), 
		                          Quaternion.identity 
		                      ) as GameObject );
			detail_game_objs[i].transform.parent = anime_obj_parent.transform;
			detail_game_objs[i].transform.localScale = new_scale * Vector3.one;
			detail_game_objs[i].GetComponent<SpriteRenderer>().color = new Color( 1f, 1f, 1f, new_alpha );
		}
	}

	public void MapDetailParts( int num, float direction_change, float field_deadline_change )
	{
		now_positions_x[num] = detail_game_objs[num].transform.localPosition.x;
		// The border ratio uses the position from before this frame's step, so wrapping happens
		// one frame after the copy crosses field_deadline.
		border_lines[num] = Mathf.Abs( now_positions_x[num] ) / field_deadline;

		now_positions_x[num] += speed_x * direction_change;

		detail_game_objs[num].transform.localPosition = new Vector3( now_positions_x[num], 
		                                                             now_positions_y[num], 
		                                                             0 );

		// Wraps the copy to the opposite edge, carrying the overshoot. Example: field_deadline 10
		// and x = 10.3 give field_over -0.3, so a right-moving copy lands at -(10 - 0.3) = -9.7.
		if( border_lines[num] > 1f )
		{
			float field_over = field_deadline - Mathf.Abs( now_positions_x[num]);
			detail_game_objs[num].transform.localPosition = new Vector3(
			                                                    ( field_deadline + field_over ) * field_deadline_change, 
			                                                    now_positions_y[num], 
			                                                    0 ); 
		}
	}
	public void MapDetailMove()
	{
		for( int i = 0; i < detail_right_objs; i++ )
		{
			MapDetailParts( i, 1f, -1f );
		}
		// Indices from detail_right_objs onward are the left-moving copies.
		for( int i = detail_right_objs; i < max_detail_game_objs; i++ )
		{
			MapDetailParts( i, -1f, 1f );
		}
	}

	void Start () 
	{	
		DetailObj();
	}
	

	void Update ()
	{

		MapDetailMove();
	}

}
