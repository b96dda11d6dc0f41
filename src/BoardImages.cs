/*
 * Exposes the visibility of three UI board images as bool properties backed by each GameObject's
 * active flag, and recolors one image chosen by an integer type code, either at once or as a
 * DOTween color tween.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class BoardImages : MonoBehaviour
{
    public enum BOARD_IAMGE_TYPE { None }

    public Image board_;       // 빙고 모드 배경 (화면 테두리 + 중앙)
    public Image board_line_;  // 한줄 완료 색상
    public Image board_booster_;  // 부스터 테두리

    public bool ShowBoard
    {
        get { return board_.gameObject.activeSelf; }
        set { board_.gameObject.SetActive(value); }
    }
    public bool ShowBoardLine
    {
        get { return board_line_.gameObject.activeSelf; }
        set { board_line_.gameObject.SetActive(value); }
    }
    public bool ShowBoardBoosterLine
    {
        get { return board_booster_.gameObject.activeSelf; }
        set { board_booster_.gameObject.SetActive(value); }
    }

    //board실드 는 컬러 바꾸는 (8블럭) 셔플등에서 사용한다.
    public void SetColor(int type, Color color, float duration)
    {   // (1 = board_, 2 = line, 3 = booster , 4 = sain, 5 = line_rank )
        Image image = null;
        // The int is cast to BOARD_ANI_TYPE; a value matching none of the three cases leaves image
        // null, so the call does nothing.
        switch ((BOARD_ANI_TYPE)type)
        {
            case (BOARD_ANI_TYPE.BOARD): image = board_; break;
            case (BOARD_ANI_TYPE.BOARD_LINE): image = board_line_; break;
            case (BOARD_ANI_TYPE.BOOSTER): image = board_booster_; break;
        }
        if (null == image)
            return;

        // A zero or negative duration sets the color at once instead of tweening.
        if (duration > 0)
            image.DOColor(color, duration);
        else
            image.color = color;
    }
}
