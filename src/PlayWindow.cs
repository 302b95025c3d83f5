using UnityEngine;

/// <summary>
/// Plays a slide of a window.
/// </summary>
public class PlayWindow : Window {

    /// <summary>
    /// The robot.
    /// </summary>
    [SerializeField]
    private Robot robot;

    /// <summary>
    /// The orbit control.
    /// </summary>
    public OrbitControl _orbitControl;

    /// <summary>
    /// The playing.
    /// </summary>
    bool _playing;

    /// <summary>
    /// The play info.
    /// </summary>
    public SelectionWindow _playInfo;

    /// <summary>
    /// The robot name.
    /// </summary>
    public LocalizedLabel _robotName;

    /// <summary>
    /// The prev button.
    /// </summary>
    public UIStateButton _prevButton;

    /// <summary>
    /// The play button.
    /// </summary>
    public UIStateButton _playButton;

    /// <summary>
    /// The stop button.
    /// </summary>
    public UIStateButton _stopButton;

    /// <summary>
    /// The next button.
    /// </summary>
    public UIStateButton _nextButton;

    /// <summary>
    /// The play slider.
    /// </summary>
    public UISlider _playSlider;

    /// <summary>
    /// The play speed.
    /// </summary>
    public UIPopupList _playSpeed;

    /// <summary>
    /// The pause window.
    /// </summary>
    public Window _pauseWindow;

    /// <summary>
    /// The total.
    /// </summary>
    public UILabel _total;
    
    /// <summary>
    /// The current.
    /// </summary>
    public UILabel _current;

    /// <summary>
    /// The group icon.
    /// </summary>
    public Texture groupIcon;
    BaseComponent _selectedBaseComponent;

    /// <summary>
    /// Open this instance.
    /// </summary>
    public override void Open()
    {
        // base.Open runs first, so the window opens even in edit mode or without a robot; the
        // slideshow setup below needs both.
        base.Open();
        
        if (robot == null || !Application.isPlaying)
        {
            return;
        }

        _robotName.text = robot.name;

        if (_total != null)
        {
            // The total is one more than eventCount, matching the counter after a stop: with 10
            // events and currentIndex -1, _current also reads 11.
            _total.text = (robot.aniSlideShow.eventCount + 1).ToString();
        }

        // Because Close clears _playing, opening always toggles playback on, unless there are no
        // events.
        PPSlideShow();
    }

    /// <summary>
    /// Close this instance.
    /// </summary>
    public override void Close()
    {
        if (Application.isPlaying)
        {
            // In edit mode the slideshow is left alone and only the flag is cleared.
            StopSlideShow();        
        }
        
        base.Close();
        _playing = false;
    }

    /// <summary>
    /// Methods the handle.
    /// </summary>
    /// <param name="a_method">The method.</param>
    public void MethodHandle(MethodName a_method)
    {
        // PlaySlide toggles between play and pause, while PausePlay only ever pauses. Other values
        // are ignored.
        switch (a_method) {
            case MethodName.PlaySlide:
                PPSlideShow();
                break;
            case MethodName.StopSlide:
                StopSlideShow();
                break;
            case MethodName.NextSlide:
                NextSlide();
                break;
            case MethodName.PrevSlide:
                PrevSlide();
                break;
            case MethodName.PausePlay:
                PauseSlide();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Pps the slide show.
    /// </summary>
    void PPSlideShow()
    {
        // With no events there is nothing to show, so the info panel stays closed and the button
        // is untouched.
        if (robot.aniSlideShow.eventCount == 0)
        {
            return;
        }

        _playInfo.Open();

        // Element 0 of labelColorControllers is shown while idle and element 1 while playing.
        // Every place that changes _playing keeps the tooltip and both elements in step.
        if (!_playing)
        {
            _playing = true;

            robot.aniSlideShow.Play();
            _playButton.tooltipText = "Pause playing";
            _playButton.labelColorControllers[0].CachedGameObject.SetActive(false);
            _playButton.labelColorControllers[1].CachedGameObject.SetActive(true);
            _pauseWindow.Close();
        }
        else
        {
            _playing = false;

            robot.aniSlideShow.Stop();
            _playButton.tooltipText = "Start playing";
            _playButton.labelColorControllers[0].CachedGameObject.SetActive(true);
            _playButton.labelColorControllers[1].CachedGameObject.SetActive(false);
            _pauseWindow.Open();
        }
    }

    void PauseSlide()
    {
        // Unlike PPSlideShow this never starts playback. A call while already paused only reopens
        // the info panel.
        if (robot.aniSlideShow.eventCount == 0)
        {
            return;
        }

        _playInfo.Open();

        if (_playing)
        {
            _playing = false;

            robot.aniSlideShow.Stop();
            _playButton.tooltipText = "Start playing";
            _playButton.labelColorControllers[0].CachedGameObject.SetActive(true);
            _playButton.labelColorControllers[1].CachedGameObject.SetActive(false);
            _pauseWindow.Open();
        }


    }

    /// <summary>
    /// Stops the slide show.
    /// </summary>
    void StopSlideShow()
    {
        _playing = false;
        _playButton.tooltipText = "Start playing";
        _playButton.labelColorControllers[0].CachedGameObject.SetActive(true);
        _playButton.labelColorControllers[1].CachedGameObject.SetActive(false);
        _playInfo.Close();
        _pauseWindow.Close();

        ResetView();

        robot.aniSlideShow.Stop();
        // Setting -1 puts the counter at eventCount + 1, the same value as _total.
        robot.aniSlideShow.currentIndex = -1;

        // A null event leaves the part image and label as they were and only refreshes the counter
        // and slider.
        OnPlayingEventChanged(null);
    }

    /// <summary>
    /// Prevs the slide.
    /// </summary>
    void PrevSlide()
    {
        // Stepping leaves play mode in the button state only. aniSlideShow.Stop is not called here
        // and the pause window is not opened.
        _playing = false;
        _playButton.tooltipText = "Start playing";
        _playButton.labelColorControllers[0].CachedGameObject.SetActive(true);
        _playButton.labelColorControllers[1].CachedGameObject.SetActive(false);

        // Without a current event the step is skipped, but the button has already been reset
        // above.
        if (robot.aniSlideShow.currentEvent == null)
        {
            Debug.Log("Current Event is null");
            return;
        }

        robot.aniSlideShow.PrevSlide();

        OnPlayingEventChanged(robot.aniSlideShow.currentEvent);        
    }

    /// <summary>
    /// Nexts the slide.
    /// </summary>
    void NextSlide()
    {
        // Same sequence as PrevSlide, stepping forward.
        _playing = false;
        _playButton.tooltipText = "Start playing";
        _playButton.labelColorControllers[0].CachedGameObject.SetActive(true);
        _playButton.labelColorControllers[1].CachedGameObject.SetActive(false);

        if (robot.aniSlideShow.currentEvent == null)
        {
            Debug.Log("Current Event is null");
            return;
        }

        robot.aniSlideShow.NextSlide();

        OnPlayingEventChanged(robot.aniSlideShow.currentEvent);        
    }

    /// <summary>
    /// Changes the play speed.
    /// </summary>
    /// <param name="a_text">The text.</param>
    void ChangePlaySpeed(string a_text)
    {
        // Every "x" is removed, so an item like "1.5x" parses as 1.5. TryParse uses the current
        // culture's number format, and text that does not parse leaves the speed unchanged.
        string str = System.Text.RegularExpressions.Regex.Replace(a_text, "x", string.Empty);
        
        float speed;
        bool ret = float.TryParse(str, out speed);
        if (!ret)
        {
            return;
        }

        ChangePlaySpeed(speed);
    }

    /// <summary>
    /// Changes the play speed.
    /// </summary>
    /// <param name="a_speed">The speed.</param>
    void ChangePlaySpeed(float a_speed)
    {
        // Zero or negative speeds are ignored, and any accepted speed also starts playback, even
        // from pause.
        if (a_speed > 0)
        {
            robot.aniSlideShow._playSpeed = a_speed;
            _playing = true;
            _playButton.tooltipText = "Pause playing";
            _playButton.labelColorControllers[0].CachedGameObject.SetActive(false);
            _playButton.labelColorControllers[1].CachedGameObject.SetActive(true);
            _pauseWindow.Close();

            robot.aniSlideShow.Play();
        }
    }

    /// <summary>
    /// Raises the playing event changed event.
    /// </summary>
    /// <param name="e">E.</param>
    void OnPlayingEventChanged(AniSlideEvent e)
    {
        if (e != null)
        {
            // _selectedBaseComponent keeps the last shown component until another event replaces
            // it. Group has no image of its own, so the shared groupIcon is used for it. Other
            // component types leave the panel unchanged.
            _selectedBaseComponent = e.GetComponent<BaseComponent>();

            if (_selectedBaseComponent is Part)
            {
                _playInfo._partImage.mainTexture = (_selectedBaseComponent as Part).image;
                _playInfo._partLabel.text = (_selectedBaseComponent as Part).name;
            }
            else if (_selectedBaseComponent is Group)
            {
                _playInfo._partImage.mainTexture = groupIcon;
                _playInfo._partLabel.text = (_selectedBaseComponent as Group).name;
            }
            else if (_selectedBaseComponent is Cable)
            {
                _playInfo._partImage.mainTexture = (_selectedBaseComponent as Cable).image;
                _playInfo._partLabel.text = (_selectedBaseComponent as Cable).name;
            }
            else if (_selectedBaseComponent is Fixer)
            {
                _playInfo._partImage.mainTexture = (_selectedBaseComponent as Fixer).image;
                _playInfo._partLabel.text = (_selectedBaseComponent as Fixer).name;
            }
        }

        if (_current != null)
        {
            // The counter and slider both use eventCount - currentIndex. With 10 events,
            // currentIndex 9 shows 1 and currentIndex 0 shows 10.
            _current.text = (robot.aniSlideShow.eventCount - robot.aniSlideShow.currentIndex).ToString();
        }

        float total = robot.aniSlideShow.eventCount;
        float sliderStep = total - robot.aniSlideShow.currentIndex;

        _playSlider.MoveThumb(sliderStep, total);
    }

    /// <summary>
    /// Dones the playing.
    /// </summary>
    void DonePlaying()
    {
        // The done flag is cleared before stopping, so it starts false for the next run.
        robot.aniSlideShow._playDone = false;

        StopSlideShow();
    }

    /// <summary>
    /// Resets the view.
    /// </summary>
    void ResetView()
    {
        // viewPos and viewLookAtPos are added to the robot's world position, so the reset view
        // follows wherever the robot is placed.
        _orbitControl.Reset(robot.viewPos + robot.CachedTransform.position, robot.viewLookAtPos + robot.CachedTransform.position);
    }

    /// <summary>
    /// Raises the slider change event.
    /// </summary>
    /// <param name="a_value">The slider value.</param>
    void OnSliderChange(float a_value)
    {
        // a_value is the slider fraction. With 10 events, 0.3 gives step 3 and currentIndex 7.
        // Step 0 gives newIndex 10, which the range check rejects, so only steps 1..eventCount are
        // applied.
        int step = Mathf.RoundToInt(a_value * robot.aniSlideShow.eventCount);
        int currentStep = robot.aniSlideShow.eventCount - robot.aniSlideShow.currentIndex;

        // Slider values that round to the step already shown are ignored.
        if (step != currentStep)
        {
            int newIndex = robot.aniSlideShow.eventCount - step;

            if (newIndex >= 0 && newIndex < robot.aniSlideShow.eventCount)
            {
                // Dragging pauses playback and opens the pause window before jumping.
                _playing = false;
                robot.aniSlideShow.Stop();
                _playButton.tooltipText = "Start playing";
                _playButton.labelColorControllers[0].CachedGameObject.SetActive(true);
                _playButton.labelColorControllers[1].CachedGameObject.SetActive(false);
                _pauseWindow.Open();
                
                robot.aniSlideShow.currentIndex = newIndex;

                OnPlayingEventChanged(robot.aniSlideShow.currentEvent);
            }
        }
    }
}
