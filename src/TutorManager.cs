/*
 * Runs a tutorial as a chain of timed DOTween animations: text typed from Lang's table and
 * blinking arrows, with completion callbacks starting the next step. Phases 1 to 3 chain
 * themselves, while 4, 5 and 6 are public and called from outside. The reached phase is saved in
 * GameGlobal.TutorPhase, so Start can resume and shift the invisible wall to match.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TutorManager : MonoBehaviour
{
    public GameObject TutorText;
    public GameObject ArrowLeft;
    public GameObject ArrowRight;
    public GameObject ArrowUp;
    public GameObject UnvisibleWall;

    private int _currentPhase;

    private void Awake()
    {
        GameGlobal.instance.loadLanguage();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Resuming at 4 moves the wall by 10, as phase 3 would have. Resuming at 5 moves it by 50,
        // which is phase 3's 10 plus phase 4's 40. Any other value restarts at phase 1.
        _currentPhase = GameGlobal.instance.TutorPhase;
        if (GameGlobal.instance.TutorPhase == 3) LoadPhase_3();
        else if (GameGlobal.instance.TutorPhase == 4) MoveUnvisibleWall(10f);
        else if (GameGlobal.instance.TutorPhase == 5) MoveUnvisibleWall(50f);
        else LoadPhase_1();
    }

    public Vector3 GetStartPosition()
    {
        // The object name comes from the phase, for example phase_3_p; Find returns null when no
        // such active object exists.
        return GameObject.Find("phase_" + _currentPhase + "_p").transform.position;
    }

    #region phase_1
    private void LoadPhase_1()
    {
        // Typing takes 3 seconds after a 1-second delay, so it ends at 4 seconds, when the right
        // arrow starts blinking.
        TutorText.GetComponent<Text>().DOText(Lang.instance.t["tutor_phase_1"], 3).SetDelay(1f)
            .SetEase(Ease.Linear);

        // Arrow Right
        ArrowRight.GetComponent<Image>().DOFade(0, 1f).SetLoops(4).SetDelay(4f).OnComplete(() =>
        {
            // Four 1-second fade loops take the time to about 8 seconds, and this final fade
            // leaves the arrow fully visible.
            ArrowRight.GetComponent<Image>().DOFade(1, 1f);
        });

        // Arrow Left
        ArrowLeft.GetComponent<Image>().DOFade(0, 1f).SetLoops(4).SetDelay(9f).OnComplete
            (
            () => { 
                // Runs at about 13 seconds: the 9-second delay plus four 1-second loops.
                ArrowLeft.GetComponent<Image>().DOFade(1, 1f);
                // DOText animates from the current text, so clearing it first makes the new
                // message type in from empty.
                TutorText.GetComponent<Text>().text = string.Empty;

                TutorText.GetComponent<Text>().DOText(Lang.instance.t["tutor_phase_1_end"], 1).OnComplete(() => {
                    // Phase 2 begins one second after the end message finishes typing.
                    Invoke("LoadPhase_2", 1f);
                })
                .SetEase(Ease.Linear);
            }
            );
}
    #endregion

    #region phase_2
    private void LoadPhase_2()
    {
        TutorText.GetComponent<Text>().text = string.Empty;

        // The 6-second typing overlaps the up arrow, which starts blinking at 4 seconds.
        TutorText.GetComponent<Text>().DOText(Lang.instance.t["tutor_phase_2"], 6)
            .SetEase(Ease.Linear);

        // Arrow Up
        ArrowUp.GetComponent<Image>().DOFade(0, 1f).SetLoops(4).SetDelay(4f).OnComplete(() =>
        {
            ArrowUp.GetComponent<Image>().DOFade(1, 1f);
            TutorText.GetComponent<Text>().text = string.Empty;

            TutorText.GetComponent<Text>().DOText(Lang.instance.t["tutor_phase_2_end"], 1).OnComplete(() => {
                Invoke("LoadPhase_3", 1f);
            })
            .SetEase(Ease.Linear);
        });
    }
    #endregion

    #region phase_3
    private void LoadPhase_3()
    {
        // Saving the phase lets a reloaded scene resume here through Start.
        _currentPhase = 3;
        GameGlobal.instance.TutorPhase = _currentPhase;
        TutorText.GetComponent<Text>().text = string.Empty;

        TutorText.GetComponent<Text>().DOText(Lang.instance.t["tutor_phase_3"], 6)
            .OnComplete(() => {
                MoveUnvisibleWall(10f);
            })
            .SetEase(Ease.Linear);
    }

    public void LoadPhase_4()
    {
        _currentPhase = 4;
        GameGlobal.instance.TutorPhase = _currentPhase;
        TutorText.GetComponent<Text>().text = string.Empty;

        TutorText.GetComponent<Text>().DOText(Lang.instance.t["tutor_phase_4"], 6)
            .OnComplete(() => {
                // ClearText fires 2 seconds after phase 4's text ends, and the next text waits 3
                // seconds, so it starts after the clear.
                Invoke("ClearText", 2f);

                TutorText.GetComponent<Text>().DOText(Lang.instance.t["tutor_phase_4_1"], 6)
                .OnComplete(() => {
                    // This brings the wall's total shift to 50, the offset Start applies for phase
                    // 5.
                    MoveUnvisibleWall(40f);
                })
                .SetEase(Ease.Linear)
                .SetDelay(3f);
            })
            .SetEase(Ease.Linear);
    }

    public void LoadPhase_5()
    {
        // Phase 5 moves no wall; Start restores the 50 offset on resume.
        _currentPhase = 5;
        GameGlobal.instance.TutorPhase = _currentPhase;
        TutorText.GetComponent<Text>().text = string.Empty;

        TutorText.GetComponent<Text>().DOText(Lang.instance.t["tutor_phase_5"], 3)
        .SetEase(Ease.Linear);
    }

    public void LoadPhase_6()
    {
        // Phase 6 leaves TutorPhase at its previous value, so after phase 5 a reload resumes at
        // phase 5.
        TutorText.GetComponent<Text>().text = string.Empty;

        TutorText.GetComponent<Text>().DOText(Lang.instance.t["tutor_phase_6"], 2)
        .SetEase(Ease.Linear);
    }

    void ClearText()
    {
        TutorText.GetComponent<Text>().text = string.Empty;
    }

    void MoveUnvisibleWall(float toX)
    {
        // The shift is relative, so offsets add up across calls; y and z are kept.
        UnvisibleWall.transform.position = new Vector3(UnvisibleWall.transform.position.x + toX, UnvisibleWall.transform.position.y, UnvisibleWall.transform.position.z);
    }
    #endregion
}
