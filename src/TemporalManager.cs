/*
 * Drives playback and the transport UI for the active sequence: a time slider, current and total
 * time texts, first, previous and next frame buttons, a play toggle and a loop toggle. It follows
 * the document and active sequence through static model events subscribed in OnEnable and removed
 * in OnDisable; the sequence is only picked up after a document has been opened. Playback is
 * computed in Update from a timer, a starting offset and a signed speed in _playing, and written
 * to the sequence's CurrentTimeIndex, while the slider and current-time text are refreshed from
 * OnCurrentTimeIndexChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TemporalManager : SingletonMonoBehaviour<TemporalManager>
{

    [HideInInspector]
    public RetinaScaler RetinaScaler;

    DocumentModel _currentDocument;
    SequenceModel _currentSequence;

    [SerializeField]
    Slider _currentTimeSlider;

    [SerializeField]
    Text _currentTimeText;

    [SerializeField]
    Toggle _loopToggle;

    [SerializeField]
    Button _firstFrameButton;

    [SerializeField]
    Button _previousFrameButton;

    [SerializeField]
    Button _nextFrameButton;

    [SerializeField]
    Toggle _playToggle;
    /// <summary>
    /// Signed playback speed from -4 to 4; 0 means paused and negative values play backward.
    /// </summary>
    float _playing = 0;

    [SerializeField]
    Text _totalTimeText;

    /// <summary>
    /// Sequence time at the moment the playback timer was last started.
    /// </summary>
    float _playbackOffset = 0;
    AccurateTimer _playbackTimer = new AccurateTimer();

    public override void Awake()
    {
        // Takes the last RetinaScaler returned from this slider's object and its parents; with
        // none found, RetinaScaler stays null.
        RetinaScaler[] retinaScalers = _currentTimeSlider.gameObject.GetComponentsInParent<RetinaScaler>();
        if (retinaScalers.Length > 0)
        {
            RetinaScaler = retinaScalers[retinaScalers.Length - 1];
        }
    }

    void Start()
    {
        _currentTimeSlider.minValue = 0;
        // The slider holds a fraction of the sequence duration scaled to 0..10000, not seconds;
        // for a 20 s sequence, 2500 means 5 s.
        _currentTimeSlider.maxValue = 10000;
        _currentTimeSlider.onValueChanged.AddListener((float t) => CurrentTimeSlider_onValueChanged());

        _loopToggle.onValueChanged.AddListener((t) => LoopToggle_onValueChanged());

        _firstFrameButton.onClick.AddListener(() => FirstFrameButton_onClick());
        _previousFrameButton.onClick.AddListener(() => PreviousFrameButton_onClick());
        _nextFrameButton.onClick.AddListener(() => NextFrameButton_onClick());

        // Play state and toggle are reset before the toggle listener is attached, so this setup
        // does not start playback.
        _playing = 0;
        _playToggle.isOn = false;
        _playToggle.onValueChanged.AddListener((t) => PlayToggle_onValueChanged());
    }

    void Update()
    {
        if (_playing != 0)
        {
            // Worked case: an offset of 2 s, speed 2 and 1.5 s elapsed give 2 + 1.5 * 2 = 5 s,
            // then the value is clamped to 0..Duration; the clamp makes the exact equality tests
            // below reachable.
            float time = _playbackTimer.ElapsedSeconds();
            time *= _playing;
            time += _playbackOffset;
            time = Mathf.Min(_currentSequence.Duration, time);
            time = Mathf.Max(0, time);

            _currentSequence.CurrentTimeIndex = time;

            if (time == _currentSequence.Duration)
            {
                // At the end, looping restarts from 0 and keeps the speed; without looping,
                // playback pauses and the offset is parked at Duration.
                if (_loopToggle.isOn)
                {
                    _playbackTimer.Reset();
                    _playbackTimer.Start();
                    _playbackOffset = 0;
                    _currentSequence.CurrentTimeIndex = 0;
                }
                else
                {
                    PauseButton_onClick();
                    _playbackOffset = _currentSequence.Duration;
                }
            }

            if (time == 0)
            {
                // At 0, looping jumps to Duration and keeps the negative speed, so backward play
                // wraps; without looping, playback pauses at 0.
                if (_loopToggle.isOn)
                {
                    _playbackTimer.Reset();
                    _playbackTimer.Start();
                    _playbackOffset = _currentSequence.Duration;
                    _currentSequence.CurrentTimeIndex = _currentSequence.Duration;
                }
                else
                {
                    PauseButton_onClick();
                    _currentSequence.CurrentTimeIndex = 0;
                }
            }
        }
    }

    public void FirstFrameButton_onClick()
    {
        if (_currentSequence == null) { return; }

        _currentSequence.CurrentTimeIndex = 0;
    }

    public void PreviousFrameButton_onClick()
    {
        if (_currentSequence == null) { return; }

        // One frame at the format's frame rate, clamped so the time never goes below 0.
        float step = 1 / SequenceModel.FramerateFromFormat(_currentSequence.Format);
        _currentSequence.CurrentTimeIndex = System.Math.Max(0, _currentSequence.CurrentTimeIndex - step);
    }

    public void NextFrameButton_onClick()
    {
        if (_currentSequence == null) { return; }

        float step = 1 / SequenceModel.FramerateFromFormat(_currentSequence.Format);
        _currentSequence.CurrentTimeIndex = System.Math.Min(_currentSequence.Duration, _currentSequence.CurrentTimeIndex + step);
    }

    public void PlayButton_onClick()
    {
        if (_currentSequence == null) { return; }

        // The timer restarts from the current time, so a speed change continues from where
        // playback is instead of jumping.
        _playbackTimer.Reset();
        _playbackOffset = _currentSequence.CurrentTimeIndex;
        _playbackTimer.Start();

        // Each press adds 1 to the speed, so pressing play while playing backward at -1 pauses, at
        // speed 0, and the toggle shows it.
        _playing++;
        if (_playing > 4)
        {
            _playing = 4;
        }
        _playToggle.SetSilently(_playing != 0);
    }

    public void PlayBackwardButton_onClick()
    {
        if (_currentSequence == null) { return; }

        _playbackTimer.Reset();
        _playbackOffset = _currentSequence.CurrentTimeIndex;
        _playbackTimer.Start();

        // From paused this gives -1; while playing forward at 2 it gives 1, so a press slows
        // forward play by one step.
        _playing--;
        if (_playing < -4)
        {
            _playing = -4;
        }
        _playToggle.SetSilently(_playing != 0);
    }

    public void PauseButton_onClick()
    {
        if (_currentSequence == null) { return; }

        // Only the speed is zeroed; every start reads CurrentTimeIndex again, so the position is
        // kept.
        _playing = 0;
        _playToggle.SetSilently(false);
    }

    public void LoopToggleAction()
    {
        if (_currentSequence == null) { return; }

        // Setting isOn raises onValueChanged, whose listener does nothing; Update reads the toggle
        // when playback reaches either end.
        _loopToggle.isOn = !_loopToggle.isOn;
    }

    public void PlayToggleAction()
    {
        if (_currentSequence == null) { return; }

        // Unlike PlayButton_onClick, this starts at speed 1 from paused and stops from any speed.
        if (_playing == 0)
        {
            _playbackTimer.Reset();
            _playbackOffset = _currentSequence.CurrentTimeIndex;
            _playbackTimer.Start();
            _playing = 1;
            _playToggle.SetSilently(true);
        }
        else
        {
            _playing = 0;
            _playToggle.SetSilently(false);
        }
    }

    void LoopToggle_onValueChanged()
    {
        
    }

    void PlayToggle_onValueChanged()
    {
        if (_currentSequence == null) { return; }

        // Turning the toggle on goes through PlayButton_onClick, so from paused it plays at speed
        // 1.
        if (_playToggle.isOn)
        {
            PlayButton_onClick();
        }
        else
        {
            PauseButton_onClick();
        }
    }

    void CurrentTimeSlider_onValueChanged()
    {
        if (_currentSequence == null) { return; }

        // A slider change pauses playback and then seeks; for a 20 s sequence, a value of 5000
        // gives 0.5 * 20 = 10 s.
        PauseButton_onClick();

        float percent = _currentTimeSlider.value / _currentTimeSlider.maxValue;

        _currentSequence.CurrentTimeIndex = _currentSequence.Duration * percent;
    }

    void RefreshCurrentTime()
    {
        _currentTimeText.text = SecondsToMSMs(_currentSequence.CurrentTimeIndex);

        // A zero Duration puts the slider at the start.
        float percent = _currentSequence.Duration > 0 ? _currentSequence.CurrentTimeIndex / _currentSequence.Duration : 0;
        // Inverse of the slider callback: 5 s of 20 gives 0.25 * 10000 = 2500. The slider is set
        // with SetSilently rather than through value, whose change callback pauses playback.
        percent *= _currentTimeSlider.maxValue;

        _currentTimeSlider.SetSilently(percent);
    }

    void Rebuild()
    {
        if (_currentDocument != null && _currentSequence != null)
        {
            _currentTimeSlider.interactable = true;

            _totalTimeText.text = SecondsToMSMs(_currentSequence.Duration);

            RefreshCurrentTime();
        }
        else
        {
            // Without a document and a sequence, the slider is disabled and both time texts are
            // blanked.
            _currentTimeSlider.interactable = false;
            _currentTimeText.text = string.Empty;
            _totalTimeText.text = string.Empty;
        }
    }

    void OnEnable()
    {
        AssetModel.OnModified += AssetModel_OnModified;

        DocumentModel.OnDocumentOpened += DocumentModel_OnDocumentOpened;
        DocumentModel.OnActiveSequenceChanged += DocumentModel_OnActiveSequenceChanged;
        SequenceModel.OnCurrentTimeIndexChanged += SequenceModel_OnCurrentTimeIndexChanged;
    }

    void AssetModel_OnModified(object sender, AssetEventArgs e)
    {
        // An exact type match, so only assets whose runtime type is SequenceModel itself pass, and
        // only the current sequence triggers a rebuild.
        if (e.AssetModel != null && e.AssetModel.GetType() == typeof(SequenceModel))
        {
            SequenceModel sequenceModel = (SequenceModel)e.AssetModel;
            if (_currentSequence == sequenceModel)
            {
                Rebuild();
            }
        }
    }

    void DocumentModel_OnDocumentOpened(object sender, System.EventArgs e)
    {
        // Only the document is stored; the sequence is set when the active sequence changes.
        _currentDocument = ApplicationManager.Instance.CurrentDocument;
    }

    void DocumentModel_OnActiveSequenceChanged(object sender, System.EventArgs e)
    {
        if (_currentDocument != null)
        {
            if (_currentDocument.ActiveSequence != null)
            {
                _currentSequence = _currentDocument.ActiveSequence;
            }
            else
            {
                // Playback stops before its sequence goes.
                PauseButton_onClick();
                _currentSequence = null;
            }
            Rebuild();
        }
    }

    void SequenceModel_OnCurrentTimeIndexChanged(object sender, System.EventArgs e)
    {
        if (_currentDocument != null && _currentSequence != null)
        {
            RefreshCurrentTime();
        }
    }

    void OnDisable()
    {
        AssetModel.OnModified -= AssetModel_OnModified;

        DocumentModel.OnDocumentOpened -= DocumentModel_OnDocumentOpened;
        DocumentModel.OnActiveSequenceChanged -= DocumentModel_OnActiveSequenceChanged;
        SequenceModel.OnCurrentTimeIndexChanged -= SequenceModel_OnCurrentTimeIndexChanged;
    }

    public static string SecondsToMSMs(float seconds)
    {
        // Formats as minutes:seconds:milliseconds; 75.5 gives 01:15:500. Hours are dropped, so
        // 3725 s shows as 02:05:000.
        TimeSpan t = TimeSpan.FromSeconds(seconds);
        return string.Format("{0:D2}:{1:D2}:{2:D3}",
                        t.Minutes,
                        t.Seconds,
                        t.Milliseconds);
    }
}
