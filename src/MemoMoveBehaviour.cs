using UnityEngine;


public class MemoMoveBehaviour : MonoBehaviour {
    Animator anim;
    bool isOpen = false;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// Animators reset when re-enabled, so the stored state is reapplied and the clip is jumped to
    /// its end (normalized time 1) to avoid replaying the motion.
    /// </summary>
    private void OnEnable()
    {
        anim.SetBool("isOpen", isOpen); //애니메이션 상태 설정
        /* 애니메이션 상태에 따른 분기 */
        if (isOpen) //열린 상태일 때 enable 되었다면
        {
            anim.Play("MemoOpen", 0, 1); //MemoOpen 애니메이션의 마지막 상태에서 시작
        }
        else
        {
            anim.Play("MemoClose", 0, 1); //MemoClose 애니메이션의 마지막 상태에서 시작
        }
    }

    /* 메모장 상태 설정 */
    public void setOpen(bool input)
    {
        isOpen = input;
    }
}
