/*
 * Shows at most one image of images_ at a time, plus optional front and back images. Reset hides
 * all of them and records the count. DrawImage hides the previously drawn index, shows the new one
 * and sets front and back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GenerationImage : MonoBehaviour {
	/**
	* Image List.
	*/
	public Image[] images_ = null;
    public Image front_ = null;
    public Image back_ = null;

    int max_image_count_ = 0;
	int drawindex_ = -1;


    // Use this for initialization
    void Start()
    {
        // Start resets only while nothing has been drawn, so an earlier DrawImage call is not
        // undone.
        if (images_ == null || drawindex_ != -1)
        {
            return;
        }
		Reset ();
    }

	void Reset()
	{
        if (images_ == null)
        {
            return;
        }
        max_image_count_ = images_.Length;
		for(int i=0;i<max_image_count_;++i)
		{
			images_[i].gameObject.SetActive(false);
		}
        if (null != front_)
            front_.gameObject.SetActive(false);
        if (null != back_)
            back_.gameObject.SetActive(false);
    }

	/**
	* Image Setting.
	*/
	public void DrawImage(int index, bool drowfront = false, bool drowback = false)
	{
		// DrawImage can run before Start, as when a freshly instantiated row is filled. The count
		// is still 0 then, so it resets first.
		if( -1 == drawindex_ && 0 == max_image_count_)
		{
			Reset ();
		}

		// An out-of-range index returns with the current image unchanged. An empty array always
		// returns here.
		if( index < 0 || index >= max_image_count_ )
		{
			return;
		}
		
		if (-1 < drawindex_ && drawindex_ < max_image_count_)
		{
            // 이전에 그려졌던 이미지 삭제.
            images_[drawindex_].gameObject.SetActive(false);
		}

        // 새로 그릴 이미지 출력.
        images_[index].gameObject.SetActive(true);
        drawindex_ = index;

        // 배경 체크
        if (null != front_)
            front_.gameObject.SetActive(drowfront);
        if (null != back_)
            back_.gameObject.SetActive(drowback);
    }

}
