/*
 * Plays a scripted story scene by running its commands one after another, each handled by a small
 * player object picked by the command's type. Initialize or ResetStory builds a container that
 * holds the story, the scene's sub-controllers and a command index, and Play starts the chain.
 * Each command player gets a completion callback that reports the finished command, advances the
 * index and starts the next player. Quick commands therefore finish inside the same call, while
 * fades, moves, waits and talk lines wait for a later event. Playback ends when the index passes
 * the last command or when Skip is called; either way the shared state is cleared and the end
 * callback runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using UnityEngine.UI;
using Command = Selririx.Moefan.Models.Entities.Story.Command;
using Character = Selririx.Moefan.Models.Entities.Story.Character;
using Selririx.Moefan.Managers;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Controllers.Common.Story
{
    /// <summary>
    /// Holds the UI references for one scene and the state of one playback. A non-null container
    /// means a story is loaded, and a non-null callback means it is playing.
    /// </summary>
    public class StoryPlayerController : SelririxMonoBehaviour
    {
        public StoryCharactersController characterController;
        public StoryBackgroundController backgroundController;
        public StoryTalkPanelController talkController;
        public StoryScreeenController screenController;
        public Camera storyCamera;
        public GameObject storyUICanvas;
        public Button skipButton;
        public Button nextButton;

        /// <summary>
        /// Set by Initialize or ResetStory and cleared by PlayEnd. Pending command callbacks
        /// compare against it to tell whether their story is still the one loaded.
        /// </summary>
        private CommandPlayerContainer container;
        /// <summary>
        /// The player of the command now running, kept so PressedNext can forward taps to it; it is
        /// replaced on every step and cleared at the end.
        /// </summary>
        private CommandPlayer commandPlayer;
        /// <summary>
        /// Play, Skip, PressedNext, PlayNextCommand and PlayEnd all lock this object. C# locks can
        /// be re-entered by the thread that holds them, so the nested calls between these methods
        /// do not block one another.
        /// </summary>
        private object lockObj = new object();
        /// <summary>
        /// The end callback given to Play. Besides being called at the end, its being non-null
        /// marks the story as playing and makes a second Play call do nothing.
        /// </summary>
        private Action callback;
        private Action<Command> nextCommandCallback;

        private Vector3 defaultPosition = new Vector3(0, 0, -28);
        /// <summary>
        /// Stays -1 until a background area is set through SetBackgroundArea.
        /// </summary>
        private long backgroundImageId = -1;

        /// <summary>
        /// Both null and an undefined option mean Play starts no story BGM.
        /// </summary>
        private Option<BGMKey> storyBGMKey;
        private Configuration configuration;

        private float defaultCameraDepth;

        public void Initialize(Models.Entities.Story story)
        {
            // Uses the stored default position, (0, 0, -28), and the stored default camera depth.
            Initialize(story, defaultPosition, defaultCameraDepth);
        }

        /// <summary>
        /// Does nothing while a container exists, so a story must end or be skipped before another
        /// can be loaded this way. It loads the configuration that SetBGM commands read later.
        /// </summary>
        public void Initialize(Models.Entities.Story story, Vector3 position, float cameraDepth)
        {
           
            if (this.container != null)
            {
                return;
            }
            SetDisplay(true, true);
            container = new CommandPlayerContainer(this, characterController, talkController, screenController, backgroundController, story);

            // Starts with a fully transparent background, so nothing covers the scene until a
            // command sets a color.
            SetBackgroundColorTransparent();

            var characters = container.story.setting.characters;
            // Character objects are rebuilt only when the new story's cast differs from the
            // current one.
            if (!this.characterController.ActorEquals(characters))
            {
                this.characterController.Initialize(characters);
            }

            storyCamera.enabled = true;
            storyCamera.depth = cameraDepth;
            transform.position = position;

            this.configuration = new ConfigurationDao().LoadOrException();
        }

        /// <summary>
        /// Like Initialize, this does nothing while a container exists. Otherwise it only shows the
        /// layers and builds a new container, so the camera, position, characters and configuration
        /// left by an earlier Initialize stay as they are.
        /// </summary>
        public void ResetStory(Models.Entities.Story story)
        {
            if (this.container != null)
            {
                return;
            }

            SetDisplay(true, true);
            container = new CommandPlayerContainer(this, characterController, talkController, screenController, backgroundController, story);
        }

        public void SetBackgroundImage(string path)
        {
            this.backgroundController.SetImage(path);
        }

        public void SetBackgroundColor(Color color)
        {
            this.backgroundController.SetBackgroundColor(color);
        }

        public void SetBGMKey(BGMKey bgmKey)
        {
            this.storyBGMKey = new Some<BGMKey>(bgmKey);
        }

        public void SetBGMKeyClear()
        {
            this.storyBGMKey = null;
        }

        public void StopBGM()
        {
            AudioManager.Stop();
        }

        /// <summary>
        /// Records the id so that GetBackgroundId returns it. The SetBackground command also comes
        /// through here, with type "normal".
        /// </summary>
        public void SetBackgroundArea(long backgroundImageId, string type = "normal")
        {
            this.backgroundImageId = backgroundImageId;
            this.backgroundController.SetBackgroundArea(backgroundImageId, type);
        }

        public long GetBackgroundId()
        {
            return backgroundImageId;
        }

        public void RemoveBackgroundArea()
        {
            this.backgroundController.RemoveBackgroundArea();
        }

        public void SetBackgroundColorBlack()
        {
            this.SetBackgroundColor(Color.black);
        }

        /// <summary>
        /// The color stays black and only alpha changes: 0 gives fully clear and 1 gives opaque
        /// black.
        /// </summary>
        public void SetBackgroundColorTransparent(float alpha = 0)
        {
            this.SetBackgroundColor(new Color(0, 0, 0, alpha));
        }

        public void SetBackgroundColorHalfTransparent()
        {
            this.SetBackgroundColorTransparent(0.5f);
        }

        /// <summary>
        /// The background layer is switched by activating its GameObject, and the characters
        /// through their controller.
        /// </summary>
        public void SetDisplay(bool bg, bool chara)
        {
            this.backgroundController.gameObject.SetActive(bg);
            this.characterController.SetDisplay(chara);
        }

        public void CharactersFadeIn(Action callback = null)
        {
            this.characterController.FadeIn(callback);
        }

        /// <summary>
        /// Called by the TurnSkipButton command as well as from outside.
        /// </summary>
        public void TurnSkipButton(bool on)
        {
            this.skipButton.gameObject.SetActive(on);
        }

        public void FadeInUI(Action callback)
        {
            talkController.FadeIn(callback);
        }

        public void FadeOutUI(Action callback)
        {
            talkController.FadeOut(callback);
        }

        /// <summary>
        /// Shows or hides the talk panel and the next button together.
        /// </summary>
        public void SetUIActive(bool active)
        {
            this.talkController.gameObject.SetActive(active);
            this.nextButton.gameObject.SetActive(active);
        }

        /// <summary>
        /// Does nothing while an earlier Play has not ended. A null step callback is replaced by a
        /// no-op, so the chain can call it without a check. Expects Initialize or ResetStory to
        /// have loaded a story first.
        /// </summary>
        public void Play(Action callback, Action<Command> nextCommandCallback = null)
        {
            lock (lockObj)
            {
                if (this.callback != null)
                {
                    return;
                }
                this.callback = callback;
                if (nextCommandCallback == null)
                {
                    this.nextCommandCallback = (e) => {} ;
                } else
                {
                    this.nextCommandCallback = nextCommandCallback;
                }

                // The story BGM starts before the first command, so BGM commands in the story
                // itself take over from it.
                if (storyBGMKey != null && storyBGMKey.IsDefined())
                {
                    AudioManager.PlayForBGMByBGMKey(storyBGMKey.Get());
                }

                // Any commands that call back at once, such as Emote or SE, run to completion
                // inside this call. An empty story ends here and clears the callback.
                PlayNextCommand();
            }
        }

        /// <summary>
        /// Ends playback at once and runs the end callback, but only if a story is loaded and Play
        /// has been called. A command that is still running keeps going, but its completion
        /// callback then finds the container cleared and does not continue the chain.
        /// </summary>
        public void Skip()
        {
            lock (lockObj)
            {
                if (container != null
                    && callback != null)
                {
                    this.PlayEnd();
                }
            }
        }

        /// <summary>
        /// Only Talk players act on a tap; the base class and Wait ignore it.
        /// </summary>
        public void PressedNext()
        {
            lock (lockObj)
            {
                if (commandPlayer != null)
                {
                    commandPlayer.OnPressNext();
                }
            }
        }

        /// <summary>
        /// Runs one step. When the index has passed the last command, playback ends; otherwise a
        /// player is built for the current command and started. For a story of three commands the
        /// index goes 0, 1, 2, and the fourth call sees 3, equal to the length, and ends.
        /// </summary>
        private void PlayNextCommand()
        {
            if (container == null)
            {
                return;
            }

            if (!container.HasNextCommand())
            {
                PlayEnd();
                return;
            }

            lock (lockObj)
            {
                // A fresh player is made for every command, so no state carries over from the one
                // before.
                commandPlayer = CommandPlayerFactory.GetInstance(container, configuration);
                // Captured so the callback can tell whether its story is still loaded. After Skip
                // the container is null, and after a new story starts it is a different object, so
                // in either case a stale callback does nothing.
                var playingContainer = container;
                if (commandPlayer != null)
                {
                    commandPlayer.Play(() =>
                    {
                        if (container != null && container == playingContainer)
                        {
                            // The finished command is reported before Increment, while
                            // CurrentCommand still points at it. The next step then starts
                            // recursively, so a run of commands that finish at once nests one call
                            // per command.
                            nextCommandCallback(container.CurrentCommand());
                            container.Increment();
                            PlayNextCommand();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Copies the callback to a local before clearing the fields, so the end callback runs with
        /// the controller already idle and can call Play or Initialize for another story.
        /// </summary>
        private void PlayEnd()
        {
            lock (lockObj)
            {
                Action callback = this.callback;
                container = null;
                this.callback = null;
                this.nextCommandCallback = null;
                this.commandPlayer = null;
                if (callback != null)
                {
                    callback();
                }
            }
        }

        public GameObject GetStoryCharacterObject(Character.Position position)
        {
            // Returns the GameObject of the character controller at the given slot.
            return characterController.FindCharacterController(position).gameObject;
        }

        // inner class

        private class CommandPlayerFactory
        {
            /// <summary>
            /// Maps the current command's type to a new player. Only SetBGM receives the
            /// configuration, and types not listed give null.
            /// </summary>
            public static CommandPlayer GetInstance(CommandPlayerContainer container, Configuration configuration)
            {
                var command = container.CurrentCommand();
                switch (command.TYPE)
                {
                    case Command.Type.Talk:
                        return new TalkCommandPlayer(container);
                    case Command.Type.Emote:
                        return new EmoteCommandPlayer(container);
                    case Command.Type.ChangePosition:
                        return new ChangePositionCommandPlayer(container);
                    case Command.Type.ChangePositionWithoutFocus:
                        return new ChangePositionWithoutFocusCommandPlayer(container);
                    case Command.Type.Voice:
                        return new VoiceCommandPlayer(container);
                    case Command.Type.SE:
                        return new SECommandPlayer(container);
                    case Command.Type.Animation:
                        return new AnimationCommandPlayer(container);
                    case Command.Type.MoveTalkWindow:
                        return new MoveTalkWindowCommandPlayer(container);
                    case Command.Type.SetBackgroundColor:
                        return new SetBackgroundColorCommandPlayer(container);
                    case Command.Type.TurnTalkWindow:
                        return new TurnTalkWindowCommandPlayer(container);
                    case Command.Type.TurnSkipButton:
                        return new TurnSkipButtonCommandPlayer(container);
                    case Command.Type.Wait:
                        return new WaitCommandPlayer(container);
                    case Command.Type.SetScreenColor:
                        return new SetScreenColorCommandPlayer(container);
                    case Command.Type.FadeInScreen:
                        return new FadeInScreenCommandPlayer(container);
                    case Command.Type.FadeOutScreen:
                        return new FadeOutScreenCommandPlayer(container);
                    case Command.Type.SetBackground:
                        return new SetBackgroundCommandPlayer(container);
                    case Command.Type.ImpactShake:
                        return new ImpactShakeCommandPlayer(container);
                    case Command.Type.BeginShake:
                        return new BeginShakeCommandPlayer(container);
                    case Command.Type.EndShake:
                        return new EndShakeCommandPlayer(container);
                    case Command.Type.SetBGM:
                        return new SetBGMCommandPlayer(container, configuration);
                    case Command.Type.StopBGM:
                        return new StopBGMCommandPlayer(container);
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Shared by the controller and by every command player: the scene controllers they act on,
        /// the story, and the position in its command list.
        /// </summary>
        private class CommandPlayerContainer
        {
            public StoryPlayerController playerController;
            public StoryCharactersController characterController;
            public StoryTalkPanelController talkController;
            public StoryScreeenController screenController;
            public StoryBackgroundController backgroundController;
            public Models.Entities.Story story;
            /// <summary>
            /// Zero-based index of the current command; it starts at 0 and only moves forward.
            /// </summary>
            private int commandIndex;

            public CommandPlayerContainer(
                StoryPlayerController playerController,
                StoryCharactersController characterController, StoryTalkPanelController talkController,
                StoryScreeenController screenController,
                StoryBackgroundController backgroundController,
                Models.Entities.Story story)
            {
                this.playerController = playerController;
                this.characterController = characterController;
                this.talkController = talkController;
                this.screenController = screenController;
                this.backgroundController = backgroundController;
                this.story = story;
            }

            public bool HasNextCommand()
            {
                // True while the index is inside the command array. For an empty array it is false
                // at once, so Play ends immediately.
                return this.commandIndex < story.scenario.commands.Length;
            }

            public void Increment()
            {
                this.commandIndex++;
            }

            public Command CurrentCommand()
            {
                // Has no bounds check of its own; callers check HasNextCommand first.
                return story.scenario.commands[commandIndex];
            }

        }

        /// <summary>
        /// Base of every command handler. The callback given to Play is the only thing that moves
        /// the story on, so a player that never calls it holds the story at its command until Skip.
        /// </summary>
        private abstract class CommandPlayer
        {
            protected CommandPlayerContainer container;

            public CommandPlayer(CommandPlayerContainer container)
            {
                this.container = container;
            }

            public abstract void Play(Action callback);

            public virtual void OnPressNext()
            {
                // nothing to do
            }
        }

        /// <summary>
        /// Shows a line and then waits for a tap instead of finishing on its own.
        /// </summary>
        private class TalkCommandPlayer : CommandPlayer
        {
            private Action callback;

            public TalkCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            public override void Play(Action callback)
            {
                this.callback = callback;
                var command = container.CurrentCommand();
                // command.no is a one-based character number: no 1 selects characters[0], and the
                // same number is passed to Focus unchanged.
                Character character = container.story.setting.characters[command.no - 1];
                container.characterController.Focus(command.no);
                container.talkController.DisplayOn(character.name, command.value);
            }

            /// <summary>
            /// Stops any voice still playing, plays the tap sound, then moves on. A tap before Play
            /// has stored the callback only plays the sound.
            /// </summary>
            public override void OnPressNext()
            {
                AudioManager.StopVoice();
                AudioManager.PlayForSE(SEKey.CommonMessageWindowTap);
                if (this.callback != null)
               {
                    this.callback();
                }
            }
        }

        private class EmoteCommandPlayer : CommandPlayer
        {
            public EmoteCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            /// <summary>
            /// Starts the emotion and finishes at once, without waiting for it to end.
            /// </summary>
            public override void Play(Action callback)
            {
                var command = container.CurrentCommand();
                container.characterController.PlayEmotion(command.no, command.value);
                callback();
            }
        }

        private class ChangePositionCommandPlayer : CommandPlayer
        {
            public ChangePositionCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            /// <summary>
            /// Finishes only when the character controller calls back after the move.
            /// </summary>
            public override void Play(Action callback)
            {
                var command = container.CurrentCommand();
                container.characterController.ChangePosition(
                    command.no, Character.GetPosition(command.value), callback);
            }
        }

        private class ChangePositionWithoutFocusCommandPlayer : CommandPlayer
        {
            public ChangePositionWithoutFocusCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            /// <summary>
            /// Same as ChangePosition, but passes false as the extra argument.
            /// </summary>
            public override void Play(Action callback)
            {
                var command = container.CurrentCommand();
                container.characterController.ChangePosition(command.no, Character.GetPosition(command.value), callback, false);
            }
        }

        private class VoiceCommandPlayer : CommandPlayer
        {
            public VoiceCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            /// <summary>
            /// Starts the voice and moves on without waiting, so the next Talk line shows while it
            /// plays; a tap on that line stops it.
            /// </summary>
            public override void Play(Action callback)
            {
                var command = container.CurrentCommand();
                // Same one-based lookup as Talk; the character's id and NPC flag choose the voice
                // to read.
                Character character = container.story.setting.characters[command.no - 1];
                var voice = MonsterResourceManager.Instance.ReadVoice(character.id, command.value, character.IsNPC());
                AudioManager.PlayForVoice(voice);
                callback();
            }
        }

        private class SECommandPlayer : CommandPlayer
        {
            public SECommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            /// <summary>
            /// The sound is read by its name in the command value, then the story moves on without
            /// waiting for it.
            /// </summary>
            public override void Play(Action callback)
            {
                var command = container.CurrentCommand();
                var se = StoryResourceManager.Instance.ReadSE(command.value);
                AudioManager.PlayForSE(se);
                callback();
            }
        }

        private class SetBGMCommandPlayer : CommandPlayer
        {
            private Configuration configuration;

            public SetBGMCommandPlayer(CommandPlayerContainer container, Configuration configuration)
                : base(container)
            {
                this.configuration = configuration;
            }

            /// <summary>
            /// The value is a decimal BGM id. A matching entry in the configuration's overrides is
            /// played instead of the plain id.
            /// </summary>
            public override void Play(Action callback)
            {
                var command = container.CurrentCommand();
                var bgmId = Int32.Parse(command.value);
                Configuration.BGMOverride bgmOverride = null;
                if (this.configuration.bgmOverrides != null)
                {
                    // Takes the first override whose bgmKey equals the id. With no override list
                    // or no match, the plain id is used.
                    bgmOverride = this.configuration.bgmOverrides.Find((Configuration.BGMOverride b) => b.bgmKey == bgmId);
                }
                Debug.Log("CALL bgmId >>>>  " + bgmId);
                if (bgmOverride != null)
                {
                    AudioManager.PlayForBGMByBGMOverride(bgmOverride);
                } else
                {
                    AudioManager.PlayForBGMByBGMId(bgmId);
                }
                callback();
            }
        }

        private class StopBGMCommandPlayer : CommandPlayer
        {
            public StopBGMCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            /// <summary>
            /// Passes false to Stop, unlike the controller's own StopBGM, which calls Stop with no
            /// argument.
            /// </summary>
            public override void Play(Action callback)
            {
                AudioManager.Stop(false);
                callback();
            }
        }

        private class AnimationCommandPlayer : CommandPlayer
        {
            public enum AnimationType
            {
                FadeOut, Flash, FadeIn
            }

            public AnimationCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            /// <summary>
            /// FadeOut and FadeIn last one second and also fade the talk panel, whose callback is a
            /// no-op, so only the global fade moves the story on. Flash fades out for 0.1 seconds
            /// and back in for 0.1, so it finishes after about 0.2 seconds.
            /// </summary>
            public override void Play(Action callback)
            {
                var command = container.CurrentCommand();
                var type = Enum<AnimationType>.Parse(command.value);
                switch (type)
                {
                    case AnimationType.FadeOut:
                        GlobalMenuManager.Instance.FadeOut(1, Color.black, callback);
                        container.talkController.FadeOut(() => {});
                        break;
                    case AnimationType.Flash:
                        GlobalMenuManager.Instance.FadeOut(0.1f,
                            () => GlobalMenuManager.Instance.FadeIn(0.1f, callback));
                        break;
                    case AnimationType.FadeIn:
                        GlobalMenuManager.Instance.FadeIn(1, callback);
                        container.talkController.FadeIn(()=> {});
                        break;
                    default:
                        throw new System.NotSupportedException("animationType: " + type);
                }
            }
        }


        private class MoveTalkWindowCommandPlayer : CommandPlayer
        {
            public MoveTalkWindowCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            /// <summary>
            /// The value names a PanelPosition; the window is moved and the story continues at
            /// once.
            /// </summary>
            public override void Play(Action callback)
            {
                var command = container.CurrentCommand();
                container.talkController.Move(Enum<StoryTalkPanelController.PanelPosition>.Parse(command.value));
                callback();
            }
        }

        private class TurnTalkWindowCommandPlayer : CommandPlayer
        {
            public TurnTalkWindowCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            public override void Play(Action callback)
            {
                var command = container.CurrentCommand();
                // Only the exact lowercase "on" shows the window; any other value, such as "On" or
                // "off", hides it.
                container.talkController.TurnDisplay(command.value == "on" ? true : false);
                callback();
            }
        }

        private class TurnSkipButtonCommandPlayer : CommandPlayer
        {
            public TurnSkipButtonCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            public override void Play(Action callback)
            {
                var command = container.CurrentCommand();
                // Same rule as the talk window: only "on" shows the button.
                container.playerController.TurnSkipButton(command.value == "on" ? true : false);
                callback();
            }
        }

        private class WaitCommandPlayer : CommandPlayer
        {
            public WaitCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            public override void Play(Action callback)
            {
                var command = container.CurrentCommand();
                // The value is seconds parsed with the invariant number format. "1.5"
                // waits one and a half seconds.
                float waitSecond = Single.Parse(command.value, CultureInfo.InvariantCulture);
                // The coroutine runs on the player controller, so the wait follows that
                // MonoBehaviour's life. The callback fires once the time has passed, and taps do
                // not shorten it.
                container.playerController.StartCoroutine(Wait(callback, waitSecond));
            }

            private IEnumerator Wait(Action callback, float waitSecond)
            {
                yield return new WaitForSeconds(waitSecond);
                callback();
            }

            public override void OnPressNext()
            {
                // nothing to do
            }
        }

        private class SetScreenColorCommandPlayer : CommandPlayer
        {
            public SetScreenColorCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            public override void Play(Action callback)
            {
                var command = container.CurrentCommand();
                // Channels are given as 0 to 255 and scaled to Unity's 0 to 1 range: r 255, g 128,
                // b 0 gives about (1, 0.5, 0), with alpha 1.
                var color = new Color(command.r / 255f, command.g / 255f, command.b / 255f);
                container.screenController.SetColor(color);
                callback();
            }
        }

        private class FadeInScreenCommandPlayer : CommandPlayer
        {
            public FadeInScreenCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            /// <summary>
            /// The value is a time in seconds in the invariant format, and the step finishes when
            /// the screen fade calls back.
            /// </summary>
            public override void Play(Action callback)
            {
                var command = container.CurrentCommand();
                var time = Single.Parse(command.value, CultureInfo.InvariantCulture);
                container.screenController.FadeIn(time, callback);
            }
        }

        private class FadeOutScreenCommandPlayer : CommandPlayer
        {
            public FadeOutScreenCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            /// <summary>
            /// The fade-out uses the color from the last SetScreenColor command.
            /// </summary>
            public override void Play(Action callback)
            {
                var command = container.CurrentCommand();
                var time = Single.Parse(command.value, CultureInfo.InvariantCulture);
                container.screenController.FadeOut(time, callback);
            }
        }

        private class SetBackgroundCommandPlayer : CommandPlayer
        {
            public SetBackgroundCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            /// <summary>
            /// Goes through the controller so that GetBackgroundId reports the new id.
            /// </summary>
            public override void Play(Action callback)
            {
                var command = container.CurrentCommand();
                var backgroundImageId = Int64.Parse(command.value);
                container.playerController.SetBackgroundArea(backgroundImageId, "normal");
                callback();
            }
        }

        private class ImpactShakeCommandPlayer : CommandPlayer
        {
            public ImpactShakeCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            public override void Play(Action callback)
            {
                // Finishes only when the background's impact effect calls back.
                container.backgroundController.Impact(callback);
            }
        }

        private class BeginShakeCommandPlayer : CommandPlayer
        {
            public BeginShakeCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            /// <summary>
            /// Starts a shake that goes on and continues at once; the shake lasts until an EndShake
            /// command.
            /// </summary>
            public override void Play(Action callback)
            {
                var command = container.CurrentCommand();
                var power = Enum<StoryBackgroundController.ShakePower>.Parse(command.value);
                container.backgroundController.StartShake(power);
                callback();
            }
        }

        private class EndShakeCommandPlayer : CommandPlayer
        {
            public EndShakeCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            public override void Play(Action callback)
            {
                container.backgroundController.StopShake();
                callback();
            }
        }

        private class SetBackgroundColorCommandPlayer : CommandPlayer
        {
            public enum BackgroundColorType
            {
                Black, Transparent, HalfTransparent
            }

            public SetBackgroundColorCommandPlayer(CommandPlayerContainer container)
                : base(container)
            {
            }

            /// <summary>
            /// Black gives opaque black, Transparent gives alpha 0 and HalfTransparent gives alpha
            /// 0.5, each with black as the color.
            /// </summary>
            public override void Play(Action callback)
            {
                var command = container.CurrentCommand();
                var type = Enum<BackgroundColorType>.Parse(command.value);
                switch (type)
                {
                    case BackgroundColorType.Black:
                        container.playerController.SetBackgroundColorBlack();
                        break;
                    case BackgroundColorType.Transparent:
                        container.playerController.SetBackgroundColorTransparent();
                        break;
                    case BackgroundColorType.HalfTransparent:
                        container.playerController.SetBackgroundColorHalfTransparent();
                        break;
                    default:
                        throw new System.NotSupportedException("backgroundColorType: " + type);
                }

                callback();
            }
        }
    }
}
