/*
 * Plays a star's tapped animation at double speed inside a 7-by-3 anchor grid and destroys the
 * star once the animator reaches the dead state.
 */
using UnityEngine;

public class CreatorStarAnim : MonoBehaviour 
{
	private Animator anim;
	private RectTransform rect;
	private int deadState = Animator.StringToHash("Base Layer.StarDead");

	void OnEnable()
	{
		this.anim = this.GetComponent<Animator>();
		this.rect = this.GetComponent<RectTransform>();
		this.anim.speed = 2.0f;
        this.anim.SetTrigger("Tapped");
	}

	void Update()
	{
		if (this.anim.GetCurrentAnimatorStateInfo(0).fullPathHash == this.deadState)
			Destroy(this.gameObject);
	}

	public void SetPosition(int x, int y)
	{
		// Rows are flipped so that row 0 is the top: x 3, y 0 anchors from (3/7, 2/3) to (4/7, 1).
		y = 2 - y;
		Vector2 bottomLeft = new Vector2(x / 7.0f, y / 3.0f);
		Vector2 topRight = new Vector2((x + 1) / 7.0f, (y + 1) / 3.0f);
		this.rect.anchorMax = topRight;
		this.rect.anchorMin = bottomLeft;
		this.rect.anchoredPosition = Vector2.zero;
	}

    public void OnClick()
    {

    }
}
