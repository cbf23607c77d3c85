using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class Note_Manager : MonoBehaviour
{
    /// <summary>
    /// Shown as the denominator of the row progress; it is the map's first-line row count plus 20
    /// rows for the countdown and the closing rows.
    /// </summary>
    private int allRowCnt; // 노트맵의 총 row 카운트, 20개 더 추가하여 노트맵 day count와 싱크를 맞추기 위함
    private int nowRowCnt; // 화면에 흘러 나가는 denominator에 사용
    [HideInInspector]
    public int remainNoteCnt; // 화면에 흘러 나가는 numerator에 사용
    [HideInInspector]
    public int removedNoteCnt;  // 조작 완료하거나, 놓친 노트 카운트
    private int missedNoteCnt; // 놓친 노트 카운트
    private int totalNoteCnt; // 총 노트 카운트
    private int noteComboCnt;    // 콤보수

    /// <summary>
    /// Starts at the line heap's starting y, and FixedUpdate uses it as the origin when measuring
    /// how far the heap has scrolled.
    /// </summary>
    private float addY;           // z는 count down 1(음수) 일때 view 가리는 문제가 있는데 이를 방지하기 위해 서서히 올라오는 효과를 위한 값, 음수 ~ z까지 증가함

    public AudioClip[] noteEffectAudioClips;  // 콤보 수에 따라 바뀌는 노트 사운드
    public AudioClip missNoteAudioClip;
    public Transform lineHeapTransform;     // line 타임존 확인용
    private GameScenes_UI_Manager gameScenes_UI_Manager;

    public Text debugText;
    public AudioSource leftAudioSource;
    public AudioSource rightAudioSource;

    // note gameObject를 담을 리스트
    public GameObject[] noteObjects;
    public Sprite noteClearImage;

    // note gameObject를 생성 후 풀링 오브젝트
    private Dictionary<string, Queue<GameObject>> notePooling = new Dictionary<string, Queue<GameObject>>();

    /// <summary>
    /// Filled in reverse file order, so the lowest row sits at the end and placement can pop from
    /// the tail.
    /// </summary>
    private List<NoteReplacementInfo> noteReplacementInfoList = new List<NoteReplacementInfo>(); // txt, csv 파일 노트 정보 담을 리스트

    private Transform[] lineTransforms = new Transform[4]; // 노트가 생성되는 라인 index에 따른 transform을 할당하여 오브젝트 풀링할 transform
    private float noteSpace = 1.8f;                        // 노트 생성 간격

    public string noteMapTextAsset; // main 씬 db에서 긁어와서 저장할 문자열, txt or csv 읽어와서 옮김
    /// <summary>
    /// Grows by its first value each time the scrolled rows reach it, so notes are placed in
    /// batches of that many rows.
    /// </summary>
    public int createNoteRow; // 최초 노트 생성 시 생성될 row 결정,
                              // 노트를 오브젝트 풀링 하기 위해 이 row 까지의 노트를 배치하고, 이후 같은 간격으로 다음 row 까지 배치함
    private int addNoteRow;

    public TextAsset noteText; // 로컬 용 텍스트
    private bool isMirror   = false;     // 노트 미러 적용 flag
    /// <summary>
    /// Indexed by touch id 0 to 4, which matches the five begin, move and end events subscribed in
    /// TouchEventSetting.
    /// </summary>
    private Note_TouchPoint[] touchNoteList = new Note_TouchPoint[5];  // 노트 조작 캐싱을 위한 리스트
    [HideInInspector]
    private bool isMove    = false;     // 노트 이동 여부 flag
    private Rigidbody2D noteRigidbody2D;
    private TouchEventManager touchEventManager; // 터치 이벤트 처리
    private Camera touchCamera; // 노트의 터치를 인식하는 카메라

    private Effect_Manager effect_Manager;

    public bool isPlayerView = true;
    [HideInInspector]
    public List<Note_Event> activeNoteEventList = new List<Note_Event>(); // 실행중인 노트를 담은 리스트
    [HideInInspector]
    public List<GameObject> createdNotes = new List<GameObject>(); // 생성되어 있는 노트 리스트

    private Dictionary<string, Skill> skillEvents = new Dictionary<string, Skill>();

    public int RemovedNoteCnt { get { return removedNoteCnt; } }
    public int MissedNoteCnt { get { return missedNoteCnt; } }
    public int TotalNoteCnt { get { return totalNoteCnt; } }

    // 텍스트 1차 분할용 클래스
    private class NoteReplacementInfo
    {
        // 경로 종류, 위치 확인용
        public string noteName;
        public int lineNumber;
        public int rowNumber;
        public int otherLineNumber;
        public int otherRowNumber;

        public NoteReplacementInfo() { }

        /// <summary>
        /// Columns are name, row, line, and for Note_Long and Note_Twin also the other row and the
        /// other line. Row comes before line, which is the reverse of the field order here.
        /// </summary>
        public NoteReplacementInfo(string [] _info)
        {
            noteName = _info[0];
            lineNumber = System.Convert.ToInt32(_info[2]);
            rowNumber = System.Convert.ToInt32(_info[1]);
            if (_info[0].Equals("Note_Long") || _info[0].Equals("Note_Twin"))
            {
                otherLineNumber = System.Convert.ToInt32(_info[4]);
                otherRowNumber = System.Convert.ToInt32(_info[3]);
            }
        }
    }

    // 노트 세팅
    public void LoadMap(string stage_level, string map_id)
    {
        // Must run before ReadNoteMapTextAsset, which calls the UI manager when this is the
        // player's view.
        GameObject mainCamera = GameObject.Find("Main Camera");
        gameScenes_UI_Manager = mainCamera.GetComponent<GameScenes_UI_Manager>();

        TouchEventSetting();
        // Assumes lineHeapTransform has no more than four children, because lineTransforms has
        // four slots.
        for (int i = 0; i < lineHeapTransform.childCount; i++)
        {
            lineTransforms[i] = lineHeapTransform.GetChild(i);
        }

        // db에서 받아 오는 경우
        if (NoteDownLoad.mapText == null || NoteDownLoad.mapText.Equals(string.Empty))
        {
            StringBuilder mapPath = new StringBuilder("NoteMap/").Append(stage_level).Append("/").Append(map_id);
            Debug.Log(mapPath);
            // txt, csv파일에서 받아 오는 경우
            noteMapTextAsset = Resources.Load<TextAsset>(mapPath.ToString()).ToString();
        }
        else
        {
            noteMapTextAsset = NoteDownLoad.mapText;
        }

        ReadNoteMapTextAsset();
        CreateNote();

        // Saves the first batch size before FixedUpdate starts adding to createNoteRow.
        addNoteRow = createNoteRow;
        addY = lineHeapTransform.position.y;

        effect_Manager = GameObject.Find("Main Camera").GetComponent<Effect_Manager>();
        noteRigidbody2D = lineHeapTransform.GetComponent<Rigidbody2D>();
    }

    // lineHeapTransform 노트들이 그룹으로 관리되어 이동하는 transform
    public void StartGame()
    {
        // 노트 생성 및 초기화
        NoteReplacementSet();
        // lineHeap 이동 true
        isMove = true;
        // The force is applied once after the velocity is zeroed, so the heap keeps a constant
        // speed from then on.
        MoveNote(500);
    }

    private void FixedUpdate()
    {
        // lineHeap 이동 false면 정지
        if (!isMove)
        {
            return;
        }

        // 노트 리플레이스 생성, nowRowCnt 화면에 흐른 row 수 값 표시용으로도 쓰는데, 이동의 기준으로도 사용됨.
        if (Mathf.Abs(lineHeapTransform.position.y - addY) > (nowRowCnt * noteSpace))
        {
            nowRowCnt++;

            if(isPlayerView)
            {
                // UI의 render UI 표시 반영
                gameScenes_UI_Manager.SetRowCntCircle(nowRowCnt, allRowCnt);
            }

            // When the scrolled rows reach the current batch limit, the limit moves up by
            // addNoteRow and the next batch of rows, up to the new limit, is placed.
            if (nowRowCnt >= createNoteRow)
            {
                // 노트 리플레이스 생성 후 다시 만들어야 하는 노트 행수 증가
                createNoteRow += addNoteRow;
                NoteReplacementSet();
            }
        }
    }

    // 싱글플레이 모드의 경우 미리 선언해 놓은 만큼 숨어 있다가 활성화 됨
    private void CreateNote()
    {
        for (int i = 0; i < noteObjects.Length; i++)
        {
            Queue<GameObject> noteQueue = new Queue<GameObject>();
            // 창에 보여지는 최대 수량 17개, 마지막 오브젝트 컨트롤 할거 생각하면 15개면 최대로 표시 종류 마다 15개
            for (int j = 0; j < 15; j++)
            {
                GameObject noteObject = Instantiate(noteObjects[i]);
                noteObject.name = noteObjects[i].name;
                noteObject.GetComponent<Note_Event>().NoteSet(ClearNote, EndLineNote, isPlayerView);

                noteQueue.Enqueue(noteObject);
                noteObject.SetActive(false);
            }
            // Keyed by prefab name. Clones are given the same name so EndLineNote can find their
            // queue again.
            notePooling.Add(noteObjects[i].name, noteQueue);
        }
    }

    // 노트 오브젝트 풀링
    public GameObject GetNoteObject(string _name)
    {
        GameObject noteObject = null;

        // An empty queue gives a new instance rather than growing the pool. That instance goes
        // into the queue when it is returned in EndLineNote.
        if (notePooling[_name].Count == 0)
        {
            for (int i = 0; i < noteObjects.Length; i++)
            {
                if (noteObjects[i].name.Equals(_name))
                {
                    noteObject = Instantiate(noteObjects[i]);
                    noteObject.name = _name;
                    noteObject.GetComponent<Note_Event>().NoteSet(ClearNote, EndLineNote, isPlayerView);
                }
            }
        }
        else
        {
            noteObject = notePooling[_name].Dequeue();
        }

        return noteObject;
    }

    /// <summary>
    /// Line 0 holds the row count, line 1 the note count, and each following line one note.
    /// </summary>
    private void ReadNoteMapTextAsset()
    {
        // csv, txt 읽기
        string[] mapLines = noteMapTextAsset.Split('\n');
        // 2line NoteCnt 넣기
        totalNoteCnt = System.Convert.ToInt32(mapLines[1]);
        remainNoteCnt = System.Convert.ToInt32(mapLines[1]);
        // 1line row 개수, 화면에 리듬게임으로 흘러 가는 행의 수
        // count down 5,4,3,2,1 빼고, 노트 끝 지점 카운트, 각 4 row 총 20 row 
        if (isPlayerView)
        {
            allRowCnt = System.Convert.ToInt32(mapLines[0]) + 20;
            gameScenes_UI_Manager.SetNoteCnt(remainNoteCnt);
        }

        // row 수만큼 비교해서 파일 넣기, 리버스일 때 경로 뒤집기는 돌릴 때 해 줄 것
        // 1줄뛰고 잘라서 마지막이 0으로 끝나기 때문에 -2
        for (int i = mapLines.Length - 2; i >= 2; i--)
        {
            NoteReplacementInfo info = new NoteReplacementInfo(mapLines[i].Split(','));
            noteReplacementInfoList.Add(info);
        }
    }

    // 생성된 노트 라인 별로 위치 시킴, 노트 생성 조건, rowcount와 현재 캔버스에 흘러나가는 row가 비교
    private void NoteReplacementSet()
    {
        // Walks from the tail, which is the lowest row. It stops at the first note beyond the
        // limit, so the list has to stay ordered by row.
        for (int i = noteReplacementInfoList.Count - 1; i >= 0; i--)
        {
            if (noteReplacementInfoList[i].rowNumber <= createNoteRow)
            {
                if (isMirror)
                {
                    // Swaps only the note type here. The lane is mirrored when the parent is set,
                    // so the stored lineNumber stays unmirrored.
                    if (noteReplacementInfoList[i].noteName.Equals("Note_Right"))
                    {
                        noteReplacementInfoList[i].noteName = "Note_Left";
                    }
                    else if (noteReplacementInfoList[i].noteName.Equals("Note_Left"))
                    {
                        noteReplacementInfoList[i].noteName = "Note_Right";
                    }
                }

                GameObject noteObject = GetNoteObject(noteReplacementInfoList[i].noteName);
                int lineNumber = noteReplacementInfoList[i].lineNumber;
                if (isMirror)
                {
                    // Mirror maps lane n to 3 - n, so 0 becomes 3 and 1 becomes 2.
                    noteObject.transform.SetParent(lineTransforms[(lineNumber - 3) * -1]);
                }
                else
                {
                    noteObject.transform.SetParent(lineTransforms[lineNumber]);
                }
                noteObject.transform.localPosition = new Vector2(0, noteReplacementInfoList[i].rowNumber * noteSpace);
                noteObject.SetActive(true);
                createdNotes.Add(noteObject);

                Note_Event note_Event = noteObject.GetComponent<Note_Event>();
                activeNoteEventList.Add(note_Event);
                if(isMirror)
                {
                    // 클릭 포인트 대각선 위치값 음수 양수 변경, 현재라인 - 대각선 라인 값 플러스 마이너스 위치 값 변경
                    note_Event.NotePlacement(new Vector2(lineNumber, noteReplacementInfoList[i].rowNumber), new Vector2(lineTransforms[((noteReplacementInfoList[i].otherLineNumber - 3)) * -1].position.x - noteObject.transform.position.x, noteReplacementInfoList[i].otherRowNumber * noteSpace));
                }
                else
                {
                    note_Event.NotePlacement(new Vector2(lineNumber, noteReplacementInfoList[i].rowNumber), new Vector2(lineTransforms[noteReplacementInfoList[i].otherLineNumber].position.x - noteObject.transform.position.x, noteReplacementInfoList[i].otherRowNumber * noteSpace));
                }

                // RemoveAt on the index being read is safe only because the loop counts down.
                noteReplacementInfoList.RemoveAt(i);
            }
            else
            {
                break;
            }
        }
    }

    // lineheap 이동 노트 시작 영역설정
    public void MoveNote(float speed)
    {
        // Zeroes the velocity first so a repeated call sets a new speed rather than adding to the
        // current one.
        noteRigidbody2D.velocity = Vector2.zero;
        noteRigidbody2D.AddForce(Vector2.down * speed);
    }

    // lineheap 이동 정지
    public void MoveStop()
    {
        isMove = false;
        noteRigidbody2D.velocity = Vector2.zero;
    }

    // 터치 이벤트 세팅
    private void TouchEventSetting()
    {

        if(isPlayerView)
        {
            // Assumes this component sits on the object that also holds TouchEventManager and the
            // touch Camera.
            Transform main_camera = this.transform;

            // 터치 처리 도우미
            touchEventManager = main_camera.GetComponent<TouchEventManager>();
            touchCamera = main_camera.GetComponent<Camera>();

            // 터치 모션 선언
            touchEventManager.end0 += this.EndTouch;
            touchEventManager.end1 += this.EndTouch;
            touchEventManager.end2 += this.EndTouch;
            touchEventManager.end3 += this.EndTouch;
            touchEventManager.end4 += this.EndTouch;

            touchEventManager.move0 += this.MoveTouch;
            touchEventManager.move1 += this.MoveTouch;
            touchEventManager.move2 += this.MoveTouch;
            touchEventManager.move3 += this.MoveTouch;
            touchEventManager.move4 += this.MoveTouch;

            touchEventManager.begin0 += this.BeginTouch;
            touchEventManager.begin1 += this.BeginTouch;
            touchEventManager.begin2 += this.BeginTouch;
            touchEventManager.begin3 += this.BeginTouch;
            touchEventManager.begin4 += this.BeginTouch;
        }

    }

    /// <summary>
    /// Only the player's view subscribes, so touchCamera is set whenever this runs.
    /// </summary>
    private void BeginTouch(int id, float x, float y, float dx, float dy)
    {
        // 노트의 위치를 뷰 기준으로 값을 얻어옴
        Vector3 screenPos = touchCamera.ScreenToWorldPoint(new Vector3(x, y, 15));
        Vector2 worldPos = new Vector2(screenPos.x, screenPos.y);
        // 화면상 터치된 위치의 (2d)충돌 체크 리스트
        touchNoteList[id] = null;
        Collider2D[] collider2Ds = Physics2D.OverlapPointAll(worldPos);


        Collider2D collider2D = null;

        for (int i = 0; i < collider2Ds.Length; i++)
        {
            // A Block collider anywhere under the touch cancels the whole touch.
            if (collider2Ds[i].CompareTag("Block"))
            {
                return;
            }
            // 터치한 위치에 배치된 wall 이 있다면 wall을 올림
            else if (collider2Ds[i].CompareTag("Wall"))
            {
                collider2Ds[i].GetComponent<Wall>().MoveUp();
                break;
            }
            else
            {
                // Among the other hits it keeps the lowest z, and breaks a tie on z with the
                // lowest y, the note closest to the judge line.
                if (collider2D == null)
                {
                    collider2D = collider2Ds[i];
                }
                else
                {
                    if (collider2D.transform.position.z == collider2Ds[i].transform.position.z)
                    {
                        if (collider2D.transform.position.y > collider2Ds[i].transform.position.y)
                        {
                            collider2D = collider2Ds[i];
                        }
                    }
                    else if (collider2D.transform.position.z > collider2Ds[i].transform.position.z)
                    {
                        collider2D = collider2Ds[i];
                    }
                }
            }
        }

        // 위 for문을 지나면서 클릭시 레이어가 급격히 변경될 수 있으므로 터치될 오브젝트 수집 해야 되는데 리스트로 수집
        if (collider2D != null && collider2D.CompareTag("Note_TouchPoint"))
        {
            // Move and end events for this id go to this note until the next begin on the same id.
            touchNoteList[id] = collider2D.GetComponent<Note_TouchPoint>();
            touchNoteList[id].BeginTouch();
        }
    }

    private void MoveTouch(int id, float x, float y, float dx, float dy)
    {
        if (touchNoteList[id] != null)
        {
            touchNoteList[id].MoveTouch(dx);
        }
    }

    private void EndTouch(int id, float x, float y, float dx, float dy)
    {
        if (touchNoteList[id] != null)
        {
            touchNoteList[id].EndTouch();
        }
    }


    private void ClearNote(GameObject _gameObject, Vector2[] _effectPos, Vector2 lineAndRow)
    {
        if (_gameObject.CompareTag("Note"))
        {
            createdNotes.Remove(_gameObject);
            removedNoteCnt++;
            remainNoteCnt--;

            if (isPlayerView)
            {
                // The combo sound steps through the first 10 clips and then stays on clip 9. Lanes
                // 0 and 1 play on the left source and lanes 2 and 3 on the right.
                if (noteComboCnt < 10)
                {
                    if (lineAndRow.x < 2)
                    {
                        leftAudioSource.PlayOneShot(noteEffectAudioClips[noteComboCnt]);
                    }
                    else
                    {
                        rightAudioSource.PlayOneShot(noteEffectAudioClips[noteComboCnt]);
                    }
                }
                else
                {
                    if (lineAndRow.x < 2)
                    {
                        leftAudioSource.PlayOneShot(noteEffectAudioClips[9]);

                    }
                    else
                    {
                        rightAudioSource.PlayOneShot(noteEffectAudioClips[9]);
                    }
                }

                noteComboCnt++;
                gameScenes_UI_Manager.SetNoteCnt(remainNoteCnt);
            }
            // 돌려받는 곳 통합 사용으로 변경
            gameScenes_UI_Manager.ClearNoteManager(isPlayerView, lineAndRow, NOTE_STATE.CLEAR, remainNoteCnt);

            if (_gameObject.CompareTag("Note"))
            {
                for (int i = 0; i < _effectPos.Length; i++)
                {
                    GameObject effect = effect_Manager.GetEffectObject("TouchEffect");
                    effect.transform.position = _effectPos[i];
                    effect.transform.SetParent(lineHeapTransform);
                }
            }

            activeNoteEventList.Remove(_gameObject.GetComponent<Note_Event>());
        }
    }

    // 놓친 노트는 카운트와 이펙트를 처리하고, 모든 노트는 풀로 돌려보냄
    private void EndLineNote(GameObject _gameObject, bool _isClear, Vector2 _pos, Vector2 lineAndRow)
    {
        // Cleared notes are already counted in ClearNote, so only uncleared notes count as missed.
        // Every note, cleared or not, goes back to the pool.
        if (_gameObject.CompareTag("Note") &&
            !_isClear)
        {
            createdNotes.Remove(_gameObject);

            missedNoteCnt++;
            removedNoteCnt++;
            remainNoteCnt--;

            if (isPlayerView)
            {
                noteComboCnt = 0;
                gameScenes_UI_Manager.SetNoteCnt(remainNoteCnt);

                if (lineAndRow.x < 2)
                {
                    leftAudioSource.PlayOneShot(missNoteAudioClip);
                }
                else
                {
                    rightAudioSource.PlayOneShot(missNoteAudioClip);
                }
            }
            gameScenes_UI_Manager.ClearNoteManager(isPlayerView, lineAndRow, NOTE_STATE.ENDLINE, remainNoteCnt);
            activeNoteEventList.Remove(_gameObject.GetComponent<Note_Event>());

            // 찢어지는 이펙트 위치,
            // 라인에 상관없이 오브젝트 생성 위치 정해진 대로 위치시킴, 
            GameObject missEffect = effect_Manager.GetEffectObject("MissEffect");
            // The miss effect always appears at y = -13 and only keeps the note's x.
            _pos.y = -13;
            missEffect.transform.position = (_pos);
        }

        _gameObject.SetActive(false);
        // The queue is found by the object's name, so a renamed note has no pool entry.
        notePooling[_gameObject.name].Enqueue(_gameObject);
    }

    public Skill GetSkill(string skillName)
    {
        StringBuilder skillTypeName = new StringBuilder(skillName).Append("_Manager");
        Skill skill;

        // Caches one component per skill name. The type is looked up as the name followed by
        // "_Manager".
        if (skillEvents.ContainsKey(skillName))
        {
            skill = skillEvents[skillName];
        }
        else
        {
            System.Type type = System.Type.GetType(skillTypeName.ToString());
            skill = gameObject.AddComponent(type) as Skill;
            if (skill != null) skill.note_manager = this;
            skillEvents.Add(skillName, skill);
        }

        if (skill == null)
        {
            Debug.Log("can't add skill name : " + skillTypeName.ToString());
        }

        return skill;
    }

    public void GetNoteDataFromServer(NetNoteData _netNoteData)
    {
        for (int i = activeNoteEventList.Count - 1; i >= 0; i--)
        {
            // Matches the opponent's note by exact line and row. The loop runs backward because
            // NoteReSet and NoteClear remove entries from the list through the delegates.
            if (_netNoteData.lineAndRow == activeNoteEventList[i].GetNoteLineAndRow())
            {
                switch (_netNoteData.noteState)
                {
                    case NOTE_STATE.CLEAR:
                        activeNoteEventList[i].NoteClear();
                        break;
                    case NOTE_STATE.NORMAL:
                        switch (_netNoteData.noteTouchState)
                        {
                            case NOTE_TOUCH_STATE.BEGIN:
                                activeNoteEventList[i].BeginTouchEvent(0);
                                break;
                            case NOTE_TOUCH_STATE.END:
                                activeNoteEventList[i].EndTouchEvent(0);
                                break;
                        }
                        break;
                    case NOTE_STATE.ENDLINE:
                        activeNoteEventList[i].NoteReSet();
                        break;
                }
            }
        }
    }

    internal void ChangeNote()
    {
        if (isMirror)
        {
            isMirror = false;
        }
        else
        {
            isMirror = true;
        }

        for (int i = activeNoteEventList.Count - 1; i >= 0; i--)
        {
            Transform noteTransform = activeNoteEventList[i].GetTransform();
            Vector2[] pos = activeNoteEventList[i].GetNotePositionInfo();

            // 미러 적용시 좌우 노트는 새로 생성해야 함
            if (noteTransform.name.Equals("Note_Right") || noteTransform.name.Equals("Note_Left"))
            {
                // Marked CLEAR so that NoteReSet sends it back to the pool as cleared and it is
                // not counted as missed.
                noteTransform.GetComponent<Note>().note_state = NOTE_STATE.CLEAR;
                activeNoteEventList[i].NoteReSet();
                Vector2 transformPos = noteTransform.position;
                noteTransform.gameObject.SetActive(false);

                if (noteTransform.name.Equals("Note_Right"))
                {
                    noteTransform = GetNoteObject("Note_Left").transform;
                }
                else if(noteTransform.name.Equals("Note_Left"))
                {
                    noteTransform = GetNoteObject("Note_Right").transform;
                }

                noteTransform.gameObject.SetActive(true);
                noteTransform.position = transformPos;
                activeNoteEventList[i] = noteTransform.GetComponent<Note_Event>();
            }

            // 노트 경로 반대로

            if (isMirror)
            {
                // pos[0].x is the unmirrored lane kept by NotePlacement, so the mirror is applied
                // again here from that value.
                noteTransform.SetParent(lineTransforms[System.Convert.ToInt32((pos[0].x - 3) * -1)]);
            }   
            else
            {
                noteTransform.SetParent(lineTransforms[System.Convert.ToInt32(pos[0].x)]);
            }
            Vector2 changedTransformPos = noteTransform.localPosition;
            changedTransformPos.x = 0;
            noteTransform.localPosition = changedTransformPos;

            if (pos.Length == 2)
            {
                // Flips the other end's horizontal offset so it matches the mirrored lanes.
                activeNoteEventList[i].NotePlacement(pos[0], new Vector2(-pos[1].x, pos[1].y));
            }

            else
            {
                activeNoteEventList[i].NotePlacement(pos[0], Vector2.zero);
            }
        }
    }
}
