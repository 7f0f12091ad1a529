/*
 * Drives the home screen's animated character. It loads the character's emote data, answers taps
 * on two touch areas with speech balloons and voices, and makes the head, body and eyes follow the
 * pointer while it drags over the character. Initialize must run first: it records the monster and
 * love level, then either loads the NPC emote or also reads the monster's home scenario JSON into
 * HomeTalk and wires the touch controllers' handlers. Those handlers and OnGUI share the dragging,
 * speaking and tap-timing fields, with OnGUI deciding when a drag is in progress. Talk starts one
 * line at a time, and OnTalkEnded clears the speaking state.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using JsonFx.Json;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using static Selririx.Moefan.Services.DateTransactionService;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Views.Tween.Player;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Home
{

    public class EmoteCharacterPanelController : SelririxMonoBehaviour
    {
        public BasicTweenPlayer emoteCharacterTweenPlayer;
        public TalkBalloonController talkBalloonController;
        public EmotePlayer player;

        /// <summary>
        /// This is the world-space distance the pointer must move between two OnGUI calls, with the
        /// button held, to count as dragging.
        /// </summary>
        public float dragThreshold = 0.05f;
        /// <summary>
        /// A release counts as a tap when it comes fewer than this many seconds after pointer down.
        /// </summary>
        public float clickThresholdTime = 0.2f;
        /// <summary>
        /// This is the number of OnGUI calls without drag movement before dragging switches off.
        /// OnGUI can run more than once a frame, so it is not a frame count.
        /// </summary>
        public int dragEndCount = 10;

        public DateOsawariSubTouchController allTouchController;
        public DateOsawariSubTouchController bustTouchController;

        /// <summary>
        /// Taken in Start; OnGUI measures drag offsets from this character position.
        /// </summary>
        private Vector3 playerPosition;
        /// <summary>
        /// True while the follow-the-pointer pose is active, so the timeline is stopped once per
        /// drag and restored once after it.
        /// </summary>
        private bool trace = false;

        /// <summary>
        /// Records whether the pointer is inside each touch area. AllExit is true when none is, and
        /// also when the map is empty, as it stays after NPC initialization, so no drag can start
        /// then.
        /// </summary>
        private Dictionary<DateOsawariTouchController.OsawariPosition, bool> enterMap = new Dictionary<DateOsawariTouchController.OsawariPosition, bool>();

        /// <summary>
        /// While speaking is true, Talk ignores new lines until OnTalkEnded clears it.
        /// </summary>
        private bool speaking = false;
        private bool playingVoice = false;

        private bool dragging = false;
        /// <summary>
        /// Holds the Time.time of the last pointer down on either area, used both for tap detection
        /// and for ramping in the drag pose.
        /// </summary>
        private float downTime = 0;
        private HomeTalk homeTalk;

        private long selectedMonsterId;
        private int loveLevel;

        private int touchCount;
        private Configuration configuration;

        /// <summary>
        /// Whole-body taps step through these reactions in order and wrap back to the start.
        /// </summary>
        private List<OsawariJson.Action> osawariReactions;
        private int osawariReactionIndex;

        /// <summary>
        /// Marks the start of the current 3-second tap-counting window, or -1 when no window is
        /// open.
        /// </summary>
        private float sexualTouchCheckStartTime;
        private bool isSexualSpeaking;

        /// <summary>
        /// Counts the OnGUI calls left before dragging ends, and is reloaded with dragEndCount on
        /// each drag movement.
        /// </summary>
        private int dragEndCountDown;

        /// <summary>
        /// Holds the pointer position from the previous OnGUI call. It stays None until the first
        /// call, which only records a position.
        /// </summary>
        private Option<Vector2> prevPosition = new None<Vector2>();

        void Awake()
        {
            var configurationDao = new ConfigurationDao();
            // Supplies EmoteBustActionScale to the emote load callbacks; it is loaded in Awake,
            // ahead of Initialize.
            configuration = configurationDao.LoadOrException(null);
            osawariReactions = new List<OsawariJson.Action>();
        }

        // Use this for initialization
        void Start()
        {
            playerPosition = player.transform.position;
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void SetVertexColor(Color col)
        {
            player.vertexColor = col;
        }

        /// <summary>
        /// isNPC selects the loader. Only the monster path reads the home scenario and wires touch
        /// handlers, so HomeGreeting and tap reactions need isNPC to be false.
        /// </summary>
        public void Initialize(long monsterId, int loveLevel, bool isNPC = false, Action onLoaded = null)
        {
            selectedMonsterId = monsterId;
            this.loveLevel = loveLevel;
            if (isNPC)
            {
                InitializeForNPC(onLoaded);
            }
            else {
                InitializeForMonster(onLoaded);
            }
            // The neutral label is set right after the load is requested, not inside the load
            // callback.
            player.mainTimelineLabel = "ニュートラル";
        }

        void InitializeForNPC(Action onLoaded = null)
        {
            MonsterResourceManager.Instance.AnSyncReadEmote(selectedMonsterId, true,
                                        (bytes) =>
                                        {
                                            // Unity's overloaded null check is true for a
                                            // destroyed object. If this panel or its player is
                                            // destroyed before the load finishes, nothing is
                                            // applied and onLoaded is not called.
                                            if (this != null && player != null)
                                            {
                                                player.LoadData(bytes);
                                                player.bustScale = configuration.EmoteBustActionScale;
                                                emoteCharacterTweenPlayer.Play("FadeIn", () =>
                                                {
                                                    if (onLoaded != null)
                                                    {
                                                        onLoaded();
                                                    }
                                                });
                                            }
                                        }
                                        );
        }

        void InitializeForMonster(Action onLoaded = null)
        {
            // Both areas start as not entered, so AllExit stays true until the pointer enters one.
            enterMap[DateOsawariTouchController.OsawariPosition.All] = false;
            enterMap[DateOsawariTouchController.OsawariPosition.Bust] = false;
            MonsterResourceManager.Instance.AnSyncReadEmote(selectedMonsterId, false,
                                        (bytes) =>
                                        {
                                            if (this != null && player != null)
                                            {
                                                player.LoadData(bytes);
                                                player.bustScale = configuration.EmoteBustActionScale;
                                                emoteCharacterTweenPlayer.Play("FadeIn", () =>
                                                {
                                                    if (onLoaded != null)
                                                    {
                                                        onLoaded();
                                                    }
                                                });
                                            }
                                        }
                                        );

            var json = MonsterResourceManager.Instance.ReadHomeScenario(selectedMonsterId);
            homeTalk = JsonReader.Deserialize<HomeTalk>(json);

            osawariReactions = new List<OsawariJson.Action>();
            // The list holds greetings first, then the whole-body reactions, then the special
            // reaction when loveLevel is 4 or more and one exists.
            osawariReactions.AddRange(homeTalk.greetings);
            osawariReactions.AddRange(homeTalk.reactions.all);
            if (loveLevel >= 4 && homeTalk.specialReaction != null)
            {
                osawariReactions.Add(homeTalk.specialReaction);
            }
            // Starting past the greetings makes the first tap use the first whole-body reaction,
            // so greetings come only after a wrap. For example, with 2 greetings and 3 reactions,
            // taps pick indexes 2, 3, 4, 0, 1, 2.
            osawariReactionIndex = homeTalk.greetings.Length;

            sexualTouchCheckStartTime = -1;
            isSexualSpeaking = false;

            allTouchController.SetRect(homeTalk.touchRect.all);
            allTouchController.OnPointerDownHandler = () =>
            {
                downTime = Time.time;
            };
            allTouchController.OnPointerEnterHandler = () =>
            {
                enterMap[DateOsawariTouchController.OsawariPosition.All] = true;
            };
            allTouchController.OnPointerExitHandler = () =>
            {
                enterMap[DateOsawariTouchController.OsawariPosition.All] = false;
            };
            allTouchController.OnPointerUpHandler = () =>
            {
                // Every non-drag release outside a sexual line is counted here, whether or not it
                // was short enough to be a tap.
                if (!dragging && !isSexualSpeaking)
                {
                    if (sexualTouchCheckStartTime < 0)
                    {
                        sexualTouchCheckStartTime = Time.time;
                        touchCount = 1;
                    }
                    else
                    {
                        // Releases within 3 seconds of the window's first one add to touchCount. A
                        // later release closes the window without counting, and the next release
                        // opens a new window at 1. For example, releases at 0, 0.5, 1, 1.5, 2 and
                        // 2.5 seconds reach 6.
                        var diff = Time.time - sexualTouchCheckStartTime;
                        if (diff <= 3f)
                        {
                            touchCount += 1;
                        }
                        else
                        {
                            sexualTouchCheckStartTime = -1;
                        }
                    }
                }

                // A short tap first interrupts an ordinary line by stopping the voice and calling
                // OnTalkEnded, because Talk ignores calls while speaking.
                if (!dragging && (Time.time - downTime) < clickThresholdTime)
                {
                    if (speaking && !isSexualSpeaking)
                    {
                        AudioManager.StopVoice();
                        playingVoice = false;
                        OnTalkEnded();
                    }

                    if (!isSexualSpeaking)
                    {
                        var sexualScenario = homeTalk.sexual;
                        // Six or more counted releases play the scenario's sexual action, when one
                        // is defined, and close the window. isSexualSpeaking then blocks both
                        // interruption and counting until that line ends.
                        if (sexualScenario != null && touchCount >= 6)
                        {
                            var reactions = new List<OsawariJson.Action>(1);
                            reactions.Add(sexualScenario);
                            Talk(reactions.ToArray());
                            isSexualSpeaking = true;
                            sexualTouchCheckStartTime = -1;
                        }
                        else
                        {
                            if (osawariReactionIndex >= osawariReactions.Count)
                            {
                                osawariReactionIndex = 0;
                            }
                            var selectedReaction = osawariReactions[osawariReactionIndex++];
                            var reactions = new List<OsawariJson.Action>(1);
                            reactions.Add(selectedReaction);
                            Talk(reactions.ToArray());
                        }
                    }
                }
            };

            bustTouchController.SetRect(homeTalk.touchRect.bust);
            bustTouchController.OnPointerDownHandler = () =>
            {
                downTime = Time.time;
            };
            bustTouchController.OnPointerEnterHandler = () =>
            {
                enterMap[DateOsawariTouchController.OsawariPosition.Bust] = true;
            };
            bustTouchController.OnPointerExitHandler = () =>
            {
                enterMap[DateOsawariTouchController.OsawariPosition.Bust] = false;
            };
            bustTouchController.OnPointerUpHandler = () =>
            {
                // Bust taps never interrupt a line: Talk does nothing while speaking, yet the bust
                // timeline is still applied at full blend.
                if (!dragging && (Time.time - downTime) < clickThresholdTime)
                {
                    Talk(homeTalk.reactions.bust);
                    player.diffTimelineLabel = "ボヨヨンボヨヨン";
                    player.SetTimelineBlendRatio("ボヨヨンボヨヨン", 1f, 0, 0);
                }
            };
        }

        public void OneTalkOpen(string timeLineLabel, string text)
        {
            // The balloon stays open with no end callback, so speaking is left unchanged.
            // OneTalkClose turns autoClose back on and restores the neutral label.
            talkBalloonController.autoClose = false;
            player.mainTimelineLabel = timeLineLabel;
            talkBalloonController.DisplayOn(string.Empty, text, null);
        }

        public void OneTalkClose()
        {
            talkBalloonController.autoClose = true;
            player.mainTimelineLabel = "ニュートラル";
            talkBalloonController.DisplayOff();
        }

        public void HomeGreeting()
        {
            // homeTalk is set only by the monster initialization path.
            Talk(homeTalk.greetings);
        }

        private bool AllExit()
        {
            foreach (var enter in enterMap.Values)
            {
                if (enter)
                {
                    return false;
                }
            }
            return true;
        }

        private void Talk(OsawariJson.Action[] actions)
        {
            if (!speaking)
            {
                speaking = true;
                // Random.Range with ints excludes the upper bound, so actions must be non-empty. A
                // one-element array, as the tap handlers pass, always yields index 0.
                int dialogIndex = UnityEngine.Random.Range(0, actions.Length);
                player.mainTimelineLabel = actions[dialogIndex].timeLine;
                // An action with no voice shows only balloon text. Either way, the balloon's close
                // callback ends the talk.
                if (actions[dialogIndex].voice != null)
                {
                    AudioClip audioClip = MonsterResourceManager.Instance.ReadVoice(selectedMonsterId, actions[dialogIndex].voice);
                    AudioManager.PlayForVoice(audioClip);
                    playingVoice = true;
                }
                talkBalloonController.DisplayOn(string.Empty, actions[dialogIndex].talk, () =>
                {
                    OnTalkEnded();
                });
            }
        }

        /// <summary>
        /// Clears all talk state and returns to the neutral timeline. It is also called directly
        /// when a tap interrupts a line.
        /// </summary>
        private void OnTalkEnded()
        {
            speaking = false;
            playingVoice = false;
            player.mainTimelineLabel = "ニュートラル";
            if (isSexualSpeaking)
            {
                isSexualSpeaking = false;
            }
        }

        private void PlayEmoteAnimation(GameObject container)
        {
            var _property = new AbstractTweenPlayer.PlayProperty();
            _property.AnimationContainer = container;
            this.emoteCharacterTweenPlayer.Play(_property);
        }

        void OnGUI()
        {
            // The pointer is converted to world space so it can be compared with dragThreshold and
            // playerPosition.
            Vector2 currentPosition = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
            bool currentAllExit = AllExit();

            prevPosition.Each(_prevPosition =>
            {
                var diff = currentPosition - _prevPosition;
                // A drag starts or continues only while the left button is held, the pointer has
                // moved more than dragThreshold since the last call, and it is inside a touch
                // area. Otherwise, dragging winds down over dragEndCount calls.
                if (Input.GetMouseButton(0) && diff.magnitude > dragThreshold && !currentAllExit)
                {
                    dragging = true;
                    dragEndCountDown = dragEndCount;
                }
                else if (dragging)
                {
                    dragEndCountDown--;
                    if (dragEndCountDown <= 0)
                    {
                        dragging = false;
                    }
                }

                if (dragging)
                {
                    if (!speaking)
                    {
                        if (!trace)
                        {
                            trace = true;
                            player.StopTimeline("ニュートラル");
                        }

                        var diffTime = Time.time - downTime;
                        // The pose fades in over half a second from the last pointer down. At 0.25
                        // seconds blendRate is 0.5, and from 0.5 seconds on it stays at 1.
                        var blendRate = Math.Min(1.0f, diffTime / 0.5f);

                        // Offsets are measured from the character, with the vertical one shifted
                        // down by 1.5 units. A pointer 0.1 right of the character at full blend
                        // gives head_LR 0.6 and body_LR 0.9.
                        var dragX = currentPosition.x - playerPosition.x;
                        var dragY = currentPosition.y - playerPosition.y - 1.5f;

                        player.SetVariable("head_LR", dragX * 6f * blendRate);
                        player.SetVariable("body_LR", dragX * 9f * blendRate);
                        player.SetVariable("face_eye_LR", dragX * 9f * blendRate);
                        player.SetVariable("head_UD", dragY * -2f * blendRate);
                        player.SetVariable("face_eye_UD", dragY * -9f * blendRate);
                    }

                } 
                else 
                {
                    // When a drag ends, the neutral label is reassigned once, undoing the timeline
                    // stop made when the trace began.
                    if (trace)
                    {
                        player.mainTimelineLabel = "ニュートラル";
                    }
                    trace = false;
                }
            });
            // This is saved after the comparison, so the next call measures movement from this
            // position.
            prevPosition = new Some<Vector2>(currentPosition);
        }
    
        /// <summary>
        /// This is the shape of the home scenario JSON deserialized by JsonReader. specialReaction
        /// and sexual are checked for null before use.
        /// </summary>
        public class HomeTalk
        {
            public TouchRect touchRect;
            public ReactionSetting reactions;
            public OsawariJson.Action specialReaction;
            public OsawariJson.Action sexual;
            public OsawariJson.Action[] greetings;

            public class TouchRect
            {
                public OsawariJson.Rect all;
                public OsawariJson.Rect bust;
            }

            public class ReactionSetting
            {

                public OsawariJson.Action[] all;
                public OsawariJson.Action[] bust;
            }

        }
    }

}
