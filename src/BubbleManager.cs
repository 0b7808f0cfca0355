/*
 * Runs one round of a bubble shooter: it builds a grid from a randomly chosen level, lets the
 * player aim by touch, moves the fired bubble each frame, snaps it into the grid, and removes
 * matching or detached bubbles. Start reads saved player and level values, requests ads, then
 * calls LoadNextLevel. LoadNextLevel resets the shared state (_boundRect, _compressorLevel,
 * _newRoot, _shooter, _next) and loads the first shot. Update steps the shot through
 * IsFinalParkingIndex until it stops; then ParkBubble places it, runs OnChain then OnUnlink, may
 * lower the compressor and loads the next shot, and WinOrLose checks the grid. winCallback and
 * loseCallback save the level, score and rate counter, pause play, and show the rate dialog or an
 * interstitial.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Expects BubbleGrid and GUIManager components on the same GameObject, and a scene object named
/// "head" that is rotated as the cannon.
/// </summary>
public class BubbleManager : MonoBehaviour
{
    public GameObject ball;
    private GameObject cannon;
    public GameObject compressor;
    /// <summary>
    /// With the default 3, the compressor starts shaking on the second park and drops on the
    /// fourth, when _newRoot first exceeds 3.
    /// </summary>
    public int timeBeforeNewRoot = 3;
    /// <summary>
    /// Counts compressor drops; it is added to a bubble's row in every loss check, so each drop
    /// moves the loss line one row closer.
    /// </summary>
    private int _compressorLevel;
    /// <summary>
    /// Parks since the last compressor drop, reset to 0 on each drop and on each new level.
    /// </summary>
    private int _newRoot;
    private BubbleGrid _grid;
    private  Bubble _shooter;
    private  Bubble _next;
    /// <summary>
    /// True while a shot is travelling; it blocks touch input, and LoadShooterBubble or
    /// loseCallback clears it.
    /// </summary>
    private bool _fired;
    /// <summary>
    /// Play area used to convert between world positions and grid indices; each compressor drop
    /// lowers its top.
    /// </summary>
    private LBRect _boundRect;
    public AudioClip destroyGroupClip;
    public AudioClip hurryClip;
    public AudioClip launchClip;
    public AudioClip loseClip;
    public AudioClip newRootSoloClip;
    public AudioClip nohClip;
    public AudioClip reboundClip;
    public AudioClip stickClip;
    public AudioClip winClip;
    public AudioClip bgClip;
    /// <summary>
    /// Scales the two-radius contact distance; 0.82 means a shot touches a bubble when the centres
    /// are within 1.64 radii.
    /// </summary>
    public float collisionEpsilon = 0.82f;
    /// <summary>
    /// Degrees measured from the positive x axis, so 90 aims straight up.
    /// </summary>
    private float _shootingAngle = 90f;
    public Sprite _bubble_1;
    public Sprite _bubble_2;
    public Sprite _bubble_3;
    public Sprite _bubble_4;
    public Sprite _bubble_5;
    public Sprite _bubble_6;
    public Sprite _bubble_7;
    public Sprite _bubble_8;
    /// <summary>
    /// Unit direction of the flying shot; its x part flips sign on each wall rebound.
    /// </summary>
    private float _dx;
    private float _dy;
    /// <summary>
    /// Scratch marks shared by GetChain and GetUnlinked, each of which clears them before
    /// searching.
    /// </summary>
    private bool[,] _visited;
    public UIFollowTarget followTarget;
    public HUDText hudText;
    public List<GameObject> charList;
    private string activePlayer;
    private GUIManager gm;
    /// <summary>
    /// Points earned in the current level only; LoadNextLevel sets it back to 0.
    /// </summary>
    public int score;
    public UILabel scoreLabel;
    public GameObject lvlFinish;
    public UILabel scorePlus;
    public UILabel lvlLabel;
    public UIPlayTween play;
    public UILabel header;
    public UILabel lvlUpDown;
    private string scoreKey = "score";
    public bool pause = false;
    /// <summary>
    /// Set by loseCallback and cleared by LoadNextLevel, so the three loss checks can end a level
    /// only once.
    /// </summary>
    private bool lose;
    public GameObject star;
    public GameObject pauseMenu;
    public UILabel levelDisplay;
    
    private GoogleMobileAds.Api.InterstitialAd interstitial;
    /// <summary>
    /// Copy of the saved "rate" counter; a value of exactly 3 shows the rate dialog instead of an
    /// ad.
    /// </summary>
    private int rateCount;
    private GoogleMobileAds.Api.BannerView bannerView;
    
    
    MobileNativeRateUs ratePopUp = new MobileNativeRateUs ("Like this game?","Please rate to support developer and future updates!");
    private string androidUrl = "http://google.com";
    
    
    
    void Start()
    {
        
        ratePopUp.SetAndroidAppUrl(androidUrl);
        
        
        
        // Ads are requested first so bannerView exists before LoadNextLevel calls bannerView.Show.
        RequestBanner();
        RequestInterstitial();
        
        
        

        // The pause menu sets timeScale to 0, so it is restored here when the scene starts.
        Time.timeScale = 1;
        activePlayer = PlayerPrefs.GetString("playerAct");
        // Only the character whose name matches the saved "playerAct" stays active; if no name
        // matches, every character is hidden.
        foreach (GameObject go in charList)
        {
            if (go.name == activePlayer)
            {
                go.SetActive(true);
            }
            else
                go.SetActive(false);
        }
        // Must be allocated before LoadNextLevel, whose parks run the searches that index into it.
        _visited = new bool[G.rows, G.cols];
        _grid = GetComponent<BubbleGrid>();
        gm = GetComponent<GUIManager>();
        gm.lvl = PlayerPrefs.GetInt(gm.lvlKey);
        cannon = GameObject.Find("head");
        
        
        // Subscribed once here, so the handler is not added again on each level.
        ratePopUp.OnComplete += OnRatePopUpClose;
        LoadNextLevel();
    }
    /// <summary>
    /// Clears the previous shot and preview, rebuilds the bounds, places the compressor, fills the
    /// grid from level data, then loads a new shot.
    /// </summary>
    public void LoadNextLevel()
    {
        score = 0;
        Levels.Instance.current++;
        if (_next != null)
        {
            Destroy(_next.gameObject);
            _next = null;
        }
        if (_shooter != null)
        {
            Destroy(_shooter.gameObject);
            _shooter = null;
        }
        _newRoot = 0;

        float width = G.cols * G.radius * 2f;
        // Rows in the hex layout are sqrt(3) radii apart; for example 12 rows of radius 16 give
        // 1.732*11*16 + 32 ≈ 336.8 units of height.
        float height = Mathf.Sqrt(3) * (G.rows - 1) * G.radius + 2f * G.radius;
        // Centres the play area on the world origin.
        _boundRect = new LBRect(-width / 2f, -height / 2f, width, height);
        iTween.Stop(compressor);
        // Puts the compressor 30 units above the top edge and at level 0, so no earlier drop
        // carries over.
        compressor.transform.position = new Vector3(0f, _boundRect.top + 30f, -1);
        _compressorLevel = 0;

        Levels.Instance.Load();
        // Random.Range with int arguments excludes the upper bound, giving an index from 0 to
        // Count-1.
        int level = Random.Range(0, Levels.Instance.Count);
        LevelData data = Levels.Instance.GetLevel(level);
        _grid.Reset();

        if (data != null)
        {
            for (int row = 0; row < G.rows; row++)
            {
                for (int col = 0; col < G.cols; col++)
                {
                    char c = data.data[row, col];

                    // '-' marks an empty cell; any other character is turned into a bubble type.
                    if (c != '-')
                    {
                        Bubble bubble = GetOneBubbleAtPosition(Misc.IndexToPosition(_boundRect, new Index(row, col), -1), Bubble.CharToType(c));
                        _grid.Set(row, col, bubble);
                    }
                }
            }
        }

        LoadShooterBubble();
        // Delay clears pause after 0.1 seconds, which keeps a touch made just before the level
        // loaded from steering the new round.
        StartCoroutine(Delay());
        lose = false;
        levelDisplay.text = gm.lvl.ToString();
        bannerView.Show();
    }
    public IEnumerator Delay()
    {
        // WaitForSeconds uses scaled time, so it does not finish while timeScale is 0.
        yield return new WaitForSeconds(0.1f);
        pause = false;
        
    }

    void Update()
    {
        // While paused, including after a win or loss, Escape loads the previous scene index;
        // otherwise it opens the pause menu and freezes time.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(pause)
            {
                Application.LoadLevel(Application.loadedLevel - 1);
            }
            else{
                pauseMenu.SetActive(true);
                Time.timeScale = 0;
                pause = true;
            }
        }
        // Aiming is only accepted while no shot is flying and the game is not paused.
        if (!_fired && !pause && (Input.touchCount > 0))
        {
            Touch t = Input.GetTouch(0);
            Finger finger = new Finger();
            finger.x = t.position.x;
            finger.y = t.position.y;

            if (t.phase == TouchPhase.Began) HandleTouchBegan(finger);
            if (t.phase == TouchPhase.Moved) HandleTouchMoved(finger);
            if (t.phase == TouchPhase.Ended) HandleTouchEnded(finger);
            // ignore touch inputs other than the first one.
            if (t.phase == TouchPhase.Canceled) HandleTouchCanceled(finger);
        }

        if (_fired && _shooter != null)
        {
            // Stops the hovering tween from LoadShooterBubble so it does not fight the manual
            // movement below.
            iTween.Stop(_shooter.gameObject);
            Vector3 position = _shooter.transform.position;
            float x = position.x;
            float y = position.y;

            // Moves G.bubbleSpeed units per frame, so the flight speed depends on the frame rate.
            ParkingStateInfo parkingInfo = IsFinalParkingIndex(G.bubbleSpeed, collisionEpsilon, x, y, _dx, _dy, true);
            _dx = parkingInfo.dx;
            _dy = parkingInfo.dy;
            x = parkingInfo.x;
            y = parkingInfo.y;

            if (parkingInfo.final)
            {
                ParkBubble(new Vector3(x, y));
            } else
            {
                _shooter.transform.position = new Vector3(x, y, position.z);
            }

            WinOrLose();
        }
    }
    void StartFire()
    {
        _fired = true;
        // For example 90 degrees gives (0, 1) and 45 degrees gives about (0.707, 0.707).
        _dx = Mathf.Cos(_shootingAngle * Mathf.Deg2Rad);
        _dy = Mathf.Sin(_shootingAngle * Mathf.Deg2Rad);
    }

  
    bool IsCollidingOthers(Vector3 shooterPosition, float epsilon)
    {
      
        // Checks occupied cells from the bottom row upward and returns at the first one in
        // contact; the full scan runs on every step.
        for (int row = G.rows - 1; row >= 0; row--)
        {
            for (int col = 0; col < G.cols; col++)
            {
                Bubble bubble = _grid.Get(row, col);
                if (bubble != null)
                {
                    Vector3 bubblePosition = bubble.transform.position;
                    
                    if (IsCloseEnough(shooterPosition, bubblePosition, epsilon))
                    {
                        return true;
                    }
                }
            }
        }

        return false;

    }

    void ParkBubble(Vector3 currentPosition)
    {
        // The shot's free position is converted to a cell, and the bubble is later moved to that
        // cell's exact centre.
        Index index = Misc.PositionToIndex(_boundRect, currentPosition);
        Vector3   snapPosition     = Misc.IndexToPosition(_boundRect, index, -1);

        // If the cell is already occupied, the shot is not parked and _fired stays set.
        if (_grid.Get(index) != null)
        {
            D.log("The index ({0}, {1}) should be null, got from position ({2}, {3}).", index.row, index.col, currentPosition.x, currentPosition.y);
            return;
        }

        // Example: with 12 rows and two compressor drops, parking in row 10 gives 12 ≥ 12 and ends
        // the level.
        if (index.row + _compressorLevel >= G.rows && !pause && !lose)
        {
            Debug.Log("lose 1");
            loseCallback();
            return;
        }

        // parking the bubble to grid
        _shooter.transform.position = snapPosition;
        // OnChain runs before OnUnlink, so bubbles cut loose by a chain removal fall in the same
        // park.
        _grid.Set(index, _shooter);

        // check chain:
        OnChain(index);

        // check unlink bubbles:
        OnUnlink(index);

        // new root:
        _newRoot++;
        if (_newRoot == this.timeBeforeNewRoot - 1)
        {
            
            // The looping shake warns that a drop is coming; the drop branch stops it.
            iTween.ShakePosition(compressor, iTween.Hash("x", 5f, "y", 5f, "time", 1f, "looptype", "loop"));
        }
        else if (_newRoot > this.timeBeforeNewRoot)
        {
            _newRoot = 0;
            AudioManager.Instance.Play(newRootSoloClip);
            iTween.Stop(compressor);
            // One row spacing, matching the row pitch used for the grid height.
            float dy = Mathf.Sqrt(3f) * G.radius;
            
            compressor.transform.MoveBy(0f, -dy, 0f);
            // Both the compressor and the top edge move down one row, and Recalculate is passed
            // the lowered bounds.
            _compressorLevel++;

            // change the bound rect
            _boundRect.top -= dy;

            // recalculation
            _grid.Recalculate(_boundRect);
        }

        // Called on every successful park, which also clears _fired.
        LoadShooterBubble();
    }

    enum RemoveType
    {
        ChainRemoval,
        UnlinkRemoval
    }

    /// <summary>
    /// Each removed bubble scores one more than the last, starting at 3, or at 10 for groups of
    /// eight or more; three bubbles give 3+4+5 = 12 and eight give 10+11+…+17 = 108.
    /// </summary>
    void RemoveBubbles(List<Index> bubbles, RemoveType type)
    {
        int score;

        if(bubbles.Count>=8){
            score = 10;
        }
        else
        {
            score = 3;

        }

        for (int i = 0; i < bubbles.Count; i++)
        {
            Bubble bubble = _grid.Get(bubbles[i]);

            // Detached bubbles get zero angle and speed, while chain bubbles are launched between
            // 15 and 175 degrees at 100 to 200 speed.
            if (type == RemoveType.UnlinkRemoval)
            {
                // give some animations
                FallEffect effect = bubble.gameObject.AddComponent<FallEffect>();
                effect.gravity = 1500f;
                effect.initialAngle = 0f;
                effect.initialVelocity=0f;
                effect.lowerLimit = _boundRect.bottom;
            }
            else
            {
                // give some animations
                FallEffect effect = bubble.gameObject.AddComponent<FallEffect>();
                effect.gravity = 1500f;
                if (i == 0)
                {
                    effect.initialAngle = 15f;
                }
                else if (i == bubbles.Count - 1)
                {
                    effect.initialAngle = 165f;
                }
                else
                {
                    effect.initialAngle = Random.Range(15f, 175f);
                }
                effect.initialVelocity = Random.Range(100f, 200f);
                effect.lowerLimit = _boundRect.bottom;
            }


            // Each bubble's score popup is placed at that bubble before it leaves the grid.
            followTarget.target = bubble.gameObject.transform;

            // show text:
            hudText.Add(score, Color.yellow, 0f);
            this.score += score;



            // Only the grid entry is removed here; the GameObject stays with its FallEffect.
            _grid.Remove(bubbles[i]);
            score = score + 1;


        }
    }

    // breadth-first-search, find chain bubbles:
    List<Index> GetChain(Index startIndex)
    {
        // The search matches the colour of the shot just parked; the start cell is marked and
        // counted without a colour check, so a lone bubble yields a chain of 1.
        Bubble.Type type = _shooter.type;
        List<Index> chain = new List<Index>();

        ClearVisitedList();

        // using breadth-first-search
        List<Index> q = new List<Index>();
        q.Add(startIndex);
        _visited[startIndex.row, startIndex.col] = true;

        while (q.Count != 0)
        {

            // The list is used as a first-in, first-out queue, and each dequeued cell joins the
            // chain.
            Index index = q[0];
            q.RemoveAt(0);
            chain.Add(index);
            Index[] shifts = Misc.GetNeighbours(index);
            foreach (Index shift in shifts)
            {
                if (InNewChain(shift, type))
                {
                    q.Add(shift);
                    _visited[shift.row, shift.col] = true;
                }
            }
        }

        return chain;
    }

    void ClearVisitedList()
    {
        for (int i = 0; i < G.rows; i++)
        {
            for (int j = 0; j < G.cols; j++)
            {
                _visited[i, j] = false;
            }
        }
    }

    List<Index> GetUnlinked()
    {
        // Cells in row 0 seed the flood fill; every occupied cell reached from them counts as
        // attached.
        List<Index> unlinkList = new List<Index>();

        ClearVisitedList();

        // first, find linked ones
        // using breadth-first-search
        for (int col = 0; col < G.cols; col++)
        {
            if (_grid.Get(0, col) != null)
            {
                unlinkList.Add(new Index(0, col));
                _visited[0, col] = true;
            }
        }

        while (unlinkList.Count != 0)
        {
            Index index = unlinkList[0];
            unlinkList.RemoveAt(0);
            Index[] shifts = Misc.GetNeighbours(index);
            foreach (Index shift in shifts)
            {
                // IsIndexValid runs first because _visited would throw on an out-of-range
                // neighbour.
                if (IsIndexValid(shift) && !_visited[shift.row, shift.col] && _grid.Get(shift) != null)
                {
                    unlinkList.Add(shift);
                    _visited[shift.row, shift.col] = true;
                }
            }
        }

        // unlinked ones are bubbles not visited yet.
        List<Index> result = new List<Index>();
        // The queue is empty after the loop, so the occupied cells left unmarked are collected
        // into a new list.
        for (int row = 0; row < G.rows; row++)
        {
            for (int col = 0; col < G.cols; col++)
            {
                if (_grid.Get(row, col) != null && !_visited[row, col])
                {
                    result.Add(new Index(row, col));
                }
            }
        }

        return result;
    }

    bool IsIndexValid(Index index)
    {
        return index.row >= 0 && index.row < G.rows && index.col >= 0 && index.col < G.cols;
    }

    bool InNewChain(Index next, Bubble.Type type)
    {
        if (IsIndexValid(next) && !_visited[next.row, next.col] && _grid.Get(next) != null)
        {
            Bubble bubble = _grid.Get(next);

            // A shot of type None never extends a chain past its own cell.
            if (type == Bubble.Type.None) return false;

            if (bubble.type == type) return true;
        }
        return false;
    }

    Vector3 GetShooterPosition()
    {
        // Uses the same height formula as LoadNextLevel but not _boundRect, so the shooter stays
        // put when the compressor drops.
        float bound = Mathf.Sqrt(3f) * (G.rows - 1) * G.radius + 2f * G.radius;
        // Places the shooter one radius plus 5 units below the bottom edge, on the centre line.
        return new Vector3(0f, -bound / 2f - G.radius - 5f, -1);
    }

    Vector3 GetNextPosition()
    {
        Vector3 pos = GetShooterPosition();
        // The preview sits four radii to the left and half a radius lower than the shooter.
        pos.x -= G.radius * 2f * 2f;
        pos.y -= G.radius / 2f;
        return pos;
    }

    public void LoadShooterBubble()
    {
        // When the grid is empty no new shot is made, but _fired is still cleared.
        if (_grid.Count > 0)
        {
            // Only the first call of a level finds no preview to take a colour from.
            if (_next == null)
            {
                _next = GetOneBubbleAtPosition(GetNextPosition());
                _next.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            }

            // The new shot takes the preview's colour, and the preview is then replaced by a new
            // random one.
            _shooter = GetOneBubbleAtPosition(GetShooterPosition(), _next.type);
            
            // Bobs the waiting shot 10 units up and back every 2 seconds until Update stops the
            // tween.
            iTween.MoveTo(_shooter.gameObject, iTween.Hash("x", _shooter.transform.position.x, "y", _shooter.transform.position.y+10 , "time", 2f, "looptype", "pingpong"));
            
            Destroy(_next.gameObject);

            _next = GetOneBubbleAtPosition(GetNextPosition());
            _next.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        }

        _fired = false;
    }

    Bubble GetOneBubbleAtPosition(Vector3 position, Bubble.Type type = Bubble.Type.None)
    {
        GameObject bubble = Instantiate(ball, position, Quaternion.identity) as GameObject;

        if (type == Bubble.Type.None)
        {
            // Random colours come only from types still in the grid, so new shots can match what
            // remains.
            type = Bubble.GetRandomColorFromList(_grid.GetAllUniqueTypes());
        }

        SpriteRenderer renderer = bubble.GetComponent<SpriteRenderer>();
        renderer.sprite = getBubbleSprite(type);

        Bubble bubbleComponent = bubble.GetComponent<Bubble>();
        bubbleComponent.type = type;

        return bubbleComponent;
    }

    /// <summary>
    /// Advances the shot one step, handles wall rebounds, and decides whether it stops; the caller
    /// stores the returned position and direction.
    /// </summary>
    ParkingStateInfo IsFinalParkingIndex(float speed, float epsilon, float x, float y, float dx, float dy, bool playSound = false)
    {
        bool final = false;
        float fromX = x;
        float fromY = y;

        // calc the next position
        x += dx * speed;
        y += dy * speed;

        // rebound from both sides:
        if (x < _boundRect.left + G.radius)
        {
            x = _boundRect.left + G.radius;
            dx *= -1;
            if (playSound)
            {
                AudioManager.Instance.Play(reboundClip);
            }
        }
        if (x > _boundRect.right - G.radius)
        {
            x = _boundRect.right - G.radius;
            dx *= -1;
            if (playSound)
            {
                AudioManager.Instance.Play(reboundClip);
            }
        }

        // Reaching the ceiling always stops the shot.
        if (y > _boundRect.top - G.radius)
        {
            y = _boundRect.top - G.radius;
            final = true;
        }

        if (!final && IsCollidingOthers(new Vector3(x, y), epsilon))
        {
            final = true;
        }

        if (final)
        {
            Index index = Misc.PositionToIndex(_boundRect, new Vector3(x, y));
            // Here the loss returns a non-final result, so Update does not go on to call
            // ParkBubble.
            if (index.row + _compressorLevel == G.rows && !pause && !lose)
            {
                
                
                Debug.Log("lose 2");
                loseCallback();
                return new ParkingStateInfo(false, x, y, dx, dy);
            }

            // If the stopping cell is taken, the shot is walked back two units at a time along its
            // direction until it no longer touches a bubble or is back at its starting point, then
            // snapped.
            if (_grid.Get(index) != null)
            {
                while (!Mathf.Approximately(x, fromX) || !Mathf.Approximately(y, fromY))
                {
                    x -= dx * 2f;
                    y -= dy * 2f;
                    if (!IsCollidingOthers(new Vector3(x, y), epsilon))
                    {
                        break;
                    }
                }
                index = Misc.PositionToIndex(_boundRect, new Vector3(x, y));
                Vector3 final_pos = Misc.IndexToPosition(_boundRect, index, -1);
                x = final_pos.x;
                y = final_pos.y;
            }
        }

        return new ParkingStateInfo(final, x, y, dx, dy);
    }

    bool IsCloseEnough(Vector3 pos1, Vector3 pos2, float collisionEpsilon)
    {
        float dx = pos1.x - pos2.x;
        float dy = pos1.y - pos2.y;
        // Squared distances avoid a square root; with radius 16 and epsilon 0.82 the limit is
        // 26.24 units, or about 688.5 squared.
        return (dx * dx + dy * dy) <= ((2f * G.radius * collisionEpsilon) * (2f * G.radius * collisionEpsilon));
    }


    public void HandleTouchBegan(Finger f)
    {
       
        // A new touch aims at once, the same way as a drag.
        HandleTouchMoved(f);
    }

    public void HandleTouchMoved(Finger f)
    {
        Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(f.x, f.y));
        Vector3 shooterPosition = GetShooterPosition();

        // Touches below the shooter leave the angle unchanged.
        if (pos.y >= shooterPosition.y)
        {
            _shootingAngle = Mathf.Rad2Deg * Mathf.Atan2(pos.y - shooterPosition.y, pos.x - shooterPosition.x);
            // Keeps the aim at least G.shootingMinAngle away from horizontal on both sides.
            _shootingAngle = Mathf.Clamp(_shootingAngle, 0 + G.shootingMinAngle, 180f - G.shootingMinAngle);

            // The cannon points up at zero rotation, so 90 degrees of aim maps to 0.
            cannon.transform.rotation = Quaternion.Euler(0, 0, _shootingAngle - 90f);
        }
    }

    public void HandleTouchCanceled(Finger f)
    {
    }

    public void HandleTouchEnded(Finger f)
    {
        // Fires at the last accepted angle, even if the finger was lifted below the shooter.
        StartFire();
    }

    void OnChain(Index index)
    {
        List<Index> chain = GetChain(index);

        // The count includes the bubble just parked, so two touching neighbours of its colour are
        // enough.
        if (chain.Count >= 3)
        {
            Debug.Log("match 3?");
            RemoveBubbles(chain, RemoveType.ChainRemoval);
            AudioManager.Instance.Play(destroyGroupClip);
        }
        else
        {
    
            AudioManager.Instance.Play(stickClip);
        }
    }
    void OnUnlink(Index index)
    {
        // Drops every bubble no longer connected to row 0, whatever removal cut it loose.
        List<Index> unlinkList = GetUnlinked();
        RemoveBubbles(unlinkList, RemoveType.UnlinkRemoval);
    }
    
    void WinOrLose()
    {
        // Runs every frame while a shot is flying as well as after parking; an empty grid wins
        // first.
        if (_grid.Count == 0)
        {
            winCallback();
            return;
        }

        // MaxRow plus the compressor drops reaching G.rows means the stack has hit the loss line.
        if (_grid.MaxRow + _compressorLevel >= G.rows && !lose)
        {
            Debug.Log("lose 3");
            loseCallback();
            return;
        }
    }

    void winCallback()
    {
        // The "rate" counter rises on every finished level, win or loss.
        PlayerPrefs.SetInt("rate",PlayerPrefs.GetInt("rate")+1);
        PlayerPrefs.Save();
        rateCount = PlayerPrefs.GetInt("rate");
        AudioManager.Instance.Play(winClip);
        lvlFinish.SetActive(true);
        star.SetActive(true);
        play.Play(true);
        gm.lvl++;
        header.text = "Level Complete";
        PlayerPrefs.SetInt(gm.lvlKey, gm.lvl);
        // Adds this level's points to the saved total, while the label shows the old total and
        // scorePlus shows the gain.
        PlayerPrefs.SetInt(scoreKey, PlayerPrefs.GetInt(scoreKey) + score); 
        scoreLabel.text = "Score " + (PlayerPrefs.GetInt(scoreKey) - score).ToString();
        // Places scorePlus 23 units per label character to the right; "Score 120" has 9
        // characters, giving 207 units.
        scorePlus.transform.localPosition = new Vector3(scoreLabel.transform.localPosition.x + (scoreLabel.text.Length * 23), scoreLabel.transform.localPosition.y, scoreLabel.transform.localPosition.z);
        scorePlus.text = "+" + score.ToString();
        lvlUpDown.text = "Level up to";
        lvlLabel.text = gm.lvl.ToString();
        PlayerPrefs.Save();
        pause = true;
        
        // The dialog appears only when the counter is exactly 3; any other count tries an
        // interstitial.
        if (rateCount == 3 )
        {
            ratePopUp.Start();
        }  
        else
        {
            ShowInterstitial();
        }
        
        
        
    }
    
    void loseCallback()
    {
        PlayerPrefs.SetInt("rate",PlayerPrefs.GetInt("rate")+1);
        PlayerPrefs.Save();
        rateCount = PlayerPrefs.GetInt("rate");
        AudioManager.Instance.Play(loseClip);
        lose = true;
        _fired = false;
        lvlFinish.SetActive(true);
        star.SetActive(false);
        play.Play(true);
        // The level never drops below 0.
        if (gm.lvl > 0)
        {
            gm.lvl--;

        }
        header.text = "Level Failed";
        PlayerPrefs.SetInt(gm.lvlKey, gm.lvl);
        // Takes this level's points off the saved total, while the label shows the total from
        // before the loss.
        PlayerPrefs.SetInt(scoreKey, PlayerPrefs.GetInt(scoreKey) - score);
        scoreLabel.text = "Score " + (PlayerPrefs.GetInt(scoreKey) + score).ToString();
        scorePlus.transform.localPosition = new Vector3(scoreLabel.transform.localPosition.x + (scoreLabel.text.Length * 23), scoreLabel.transform.localPosition.y, scoreLabel.transform.localPosition.z);
        scorePlus.text = "-" + score.ToString();
        lvlUpDown.text = "Level down to";
        lvlLabel.text = gm.lvl.ToString();
        PlayerPrefs.Save();
        pause = true;
        if (rateCount == 3 )
        {
            ratePopUp.Start();
        }  
        else
        {
            ShowInterstitial();
        }
        
        
        
        
    }

    Sprite getBubbleSprite(Bubble.Type type)
    {
        switch (type)
        {
            case Bubble.Type.Color1: return _bubble_1;
            case Bubble.Type.Color2: return _bubble_2;
            case Bubble.Type.Color3: return _bubble_3;
            case Bubble.Type.Color4: return _bubble_4;
            case Bubble.Type.Color5: return _bubble_5;
            case Bubble.Type.Color6: return _bubble_6;
            case Bubble.Type.Color7: return _bubble_7;
            case Bubble.Type.Color8: return _bubble_8;
        }
        // Returns null for None or for any type without a sprite here.
        return null;
    }



    private void RequestInterstitial()
    {
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        // A new ad object is made on each call, which ShowInterstitial relies on to have the next
        // ad ready.
        this.interstitial = new GoogleMobileAds.Api.InterstitialAd(adUnitId);
        
        GoogleMobileAds.Api.AdRequest request = createAdRequest();

        // Load the interstitial with the request.
        this.interstitial.LoadAd(request);
    }
    GoogleMobileAds.Api.AdRequest createAdRequest() {
        // Registers the simulator and one device id as test devices.
        return new GoogleMobileAds.Api.AdRequest.Builder()
            
            .AddTestDevice(GoogleMobileAds.Api.AdRequest.TestDeviceSimulator)
            .AddTestDevice("YOUR_TEST_DEVICE_ID")
            .Build();
        
    }
    
    private void ShowInterstitial()
    {
        // If no ad has finished loading, nothing is shown and no new request is made.
        if (interstitial.IsLoaded())
        {
            interstitial.Show(); 
            RequestInterstitial();
        }
        
    }
    
    private void RequestBanner()
    {
        string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
        
        
        // A standard-size banner at the top of the screen, shown again at every LoadNextLevel.
        bannerView = new GoogleMobileAds.Api.BannerView(adUnitId, GoogleMobileAds.Api.AdSize.Banner, GoogleMobileAds.Api.AdPosition.Top);

       GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
        
      
            // Load the banner with the request.
            bannerView.LoadAd(request);
        
    }
    
    void OnRatePopUpClose(MNDialogResult result) {
        
        // Choosing remind-later resets the counter, so the dialog returns after three more
        // finished levels.
        if(result == MNDialogResult.REMIND)
        {
            PlayerPrefs.SetInt("rate",0);
            PlayerPrefs.Save();
        }
    }
    
}
