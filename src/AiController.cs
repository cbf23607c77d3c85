/*
 * Plays notes automatically: Start applies the difficulty, then starts three endless coroutines.
 * StartCognize moves notes that reach topEyesight from Note_Manager.createdNotes into
 * cognizeNotes, and EndCognize drops them at bottomEyesight. StartTouch touches untouched notes
 * with a limited number of fingers per pass. Before each touch, CalculationTouchMiss rolls a miss
 * from the remaining miss allowance and from how many notes and note kinds are in view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AiController : MonoBehaviour
{
    Note_Manager noteManager;
    List<GameObject> cognizeNotes = new List<GameObject>();
    /// <summary>
    /// Each note kind present in view adds this much to the miss sum before increaseMissPercent
    /// scales it.
    /// </summary>
    private const int KINDS_MISS_INCREASE = 5; //종류별 노트 미스율 증가치   

    int curFingerNumber = 0;

    private int maxFingerNumber = 2; //한번에 터치 가능한 손가락
    private float fingerSpeed = 0.2f; //터치손가락 위치 이동시간
    private float totalTouchPercent = 0.95f; //총 노트 터치 성공률
    private int baseMissPercent = 5; //기본 미스율
    private float increaseMissPercent = 1.2f; //미스율 증가
    private float topEyesight = 6f; //시선
    private float bottomEyesight = -11f;

    void Start()
    {
        noteManager = GetComponent<Note_Manager>();
        SetDifficulty();

        StartCoroutine(StartCognize());
        StartCoroutine(EndCognize());
        StartCoroutine(StartTouch());
    }

    /// <summary>
    /// Overwrites the field defaults from RalvilorData.difficulty, where harder levels get faster
    /// fingers, a higher totalTouchPercent and lower miss rates, and only Hard gets three fingers.
    /// Any other value keeps the initializers.
    /// </summary>
    private void SetDifficulty()
    {
        switch (RalvilorData.difficulty)
        {
            case AIDifficulty.Easy:
                maxFingerNumber = 2;
                fingerSpeed = 0.2f;
                totalTouchPercent = 0.98f;
                baseMissPercent = 5;
                increaseMissPercent = 1.2f;
                topEyesight = 5.5f;
                bottomEyesight = -11f;
                break;
            case AIDifficulty.Nomal:
                maxFingerNumber = 2;
                fingerSpeed = 0.175f;
                totalTouchPercent = 0.99f;
                baseMissPercent = 3;
                increaseMissPercent = 1.1f;
                topEyesight = 5.75f;
                bottomEyesight = -11f;
                break;
            case AIDifficulty.Hard:
                maxFingerNumber = 3;
                fingerSpeed = 0.15f;
                totalTouchPercent = 0.995f;
                baseMissPercent = 1;
                increaseMissPercent = 1f;
                topEyesight = 6f;
                bottomEyesight = -11f;
                break;
            default:
                break;
        }
    }

    private IEnumerator StartCognize()
    {
        while (true)
        {
            for (int i = 0; i < noteManager.createdNotes.Count; i++)
            {
                if (noteManager.createdNotes[i].transform.position.y <= topEyesight)
                {
                    cognizeNotes.Add(noteManager.createdNotes[i]);
                    noteManager.createdNotes.Remove(noteManager.createdNotes[i]);
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// 시야를 벗어난 노트 제거
    /// </summary>
    private IEnumerator EndCognize()
    {
        while (true)
        {
            for (int i = 0; i < cognizeNotes.Count; i++)
            {
                if (cognizeNotes[i].transform.position.y <= bottomEyesight)
                {
                    cognizeNotes.RemoveAt(i);
                }
            }

            yield return null;
        }
    }

    private IEnumerator StartTouch()
    {
        while (true)
        {
            // The free fingers of this pass; DiscoveryDangerNote gives back the ones it releases.
            curFingerNumber = maxFingerNumber;

            // Every visited note costs one fingerSpeed wait, touched or not, and a successful miss
            // roll breaks out, leaving the later notes for the next pass.
            for (int i = 0; i < cognizeNotes.Count; i++)
            {
                Note note = cognizeNotes[i].GetComponent<Note>();

                //카운트별로 노트 위험성 체크
                if (curFingerNumber <= 0 && CheckDangerNote(note))
                {
                    // With no finger free and a non-long note near the line, held long notes are
                    // let go to regain fingers before the touch check below.
                    DiscoveryDangerNote();
                }

                //손가락에 여유가 있는지
                if (note.note_state == NOTE_STATE.NO_TOUCH && curFingerNumber > 0)
                {
                    //미스율 체크
                    if (CalculationTouchMiss())
                        break;

                    // Each kind uses its own touch call, and a note of none of these four types
                    // takes no finger.
                    if (note is Note_One)
                    {
                        (note as Note_One).BeginTouch(0);
                        curFingerNumber--;
                    }
                    else if (note is Note_Slider)
                    {
                        if ((note as Note_Slider).isLeft)
                        {
                            (note as Note_Slider).MoveTouch(-12f);
                        }
                        else
                        {
                            (note as Note_Slider).MoveTouch(12f);
                        }

                        curFingerNumber--;
                    }
                    else if (note is Note_Long)
                    {
                        (note as Note_Long).BeginTouch(0);
                        curFingerNumber--;
                    }
                    else if (note is Note_Twin && curFingerNumber >= 2)
                    {
                        (note as Note_Twin).BeginTouch(0);
                        (note as Note_Twin).BeginTouch(1);
                        // A twin note takes two fingers, so it waits while only one is free.
                        curFingerNumber -= 2;
                    }
                }

                yield return new WaitForSeconds(fingerSpeed);
            }

            yield return null;
        }
    }

    /// <summary>
    /// 터치 불가 상황일 때 누른 Long풀기
    /// </summary>
    private void DiscoveryDangerNote()
    {
        // Ends touch on every long note in view and adds one finger for each long note found.
        for(int i = 0; i < cognizeNotes.Count; i++)
        {
            Note note = cognizeNotes[i].GetComponent<Note>();
            if(note is Note_Long)
            {
                (note as Note_Long).EndTouch(0);
                curFingerNumber++;
            }
        }
    }

    private bool CheckDangerNote(Note note)
    {
        // A note counts as dangerous at or below y 0.5 unless it is a long note, so long notes
        // never trigger a release.
        if(note.transform.position.y <= 0.5f && !(note is Note_Long))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 인지된 노트 종류의 수
    /// </summary>
    private int GetNoteKindsNumber()
    {
        int kindsNumber = 0;
        // Counts the manager's noteObjects whose Note component type matches some cognized note,
        // so with one prefab per kind, two Note_One and one Note_Long in view give 2.
        for(int i = 0; i < noteManager.noteObjects.Length; i++)
        {
            if(cognizeNotes.Find(note => note.GetComponent<Note>().GetType() == noteManager.noteObjects[i].GetComponent<Note>().GetType()) != null)
            {
                kindsNumber++;
            }
        }

        return kindsNumber;
    }

    /// <summary>
    /// 미스율 계산
    /// </summary>
    private bool CalculationTouchMiss()
    {
        // Misses still allowed are the notes outside the target success rate minus those already
        // missed; for example, 200 notes at 0.98 give 200 - 196 - 1 missed = 3.
        int allowedMissNote = noteManager.TotalNoteCnt
                          - (int)(noteManager.TotalNoteCnt * totalTouchPercent)
                          - noteManager.MissedNoteCnt;

        if (allowedMissNote <= 0)
        {
            // With no allowance left, the roll is skipped and fingerSpeed shrinks by 20% on every
            // such call, for example 0.2 to 0.16 to 0.128.
            fingerSpeed = fingerSpeed * 0.8f;
            return false;
        }
        else
        {
            int calculationNoteCnt = noteManager.TotalNoteCnt - noteManager.RemovedNoteCnt;

            // Spreads the allowance over the notes not yet removed, so continuing the example with
            // 50 removed gives 3 / 150 * 100 = 2.
            float allowedMissPercent = ((float)allowedMissNote / calculationNoteCnt) * 100f;

            // For example, base 5 with 4 notes and 2 kinds at 1.2 gives 5 + (int)((4 + 10) * 1.2)
            // = 5 + 16 = 21, so results is 23.
            int calculateMiss = baseMissPercent + (int)((cognizeNotes.Count + GetNoteKindsNumber() * KINDS_MISS_INCREASE) * increaseMissPercent);

            int results = calculateMiss + (int)allowedMissPercent;

            // Random.Range with ints excludes 100, so results is a miss chance in percent, and a
            // value of 100 or more always misses.
            return (UnityEngine.Random.Range(0, 100) < results);
        }
    }
}
