/*
 * Holds the data for one story scene: a Setting with a background id and the characters on stage,
 * and a Scenario with the ordered commands to play. Character and Command keep their kinds and
 * positions as strings and convert them to enums only when TYPE or POSITION is read, so bad text
 * surfaces then as InvalidOperationException rather than when the object is built. Character
 * matches exact text in a switch, while Command parses through Utils.Enum. The enum-taking
 * constructors store each value's name with ToString, so what they write reads back as the same
 * member.
 */
using System;

using JsonFx.Json;

namespace Selririx.Moefan.Models.Entities
{
    public class Story
    {

        public class Setting
        {

            public long backgroundId;
            public Character[] characters;

            public Setting() {}

            public Setting(long backgroundId, Character[] characters)
            {
                this.backgroundId = backgroundId;
                this.characters = characters;
            }
        }

        public class Character
        {

            public enum Type
            {
                NPC,
                Monster,
            }

            public long id;
            public string name;
            public string type;

            public Type TYPE {
                get {
                    // Matches exact text only; any other value, null included, throws. A new Type
                    // member needs its own case here.
                    switch (this.type) {
                    case "NPC":
                        return Type.NPC;
                    case "Monster":
                        return Type.Monster;
                    default:
                        throw new InvalidOperationException();
                    }
                }
            }

            public enum Position
            {
                Left,
                Center,
                Right,
                Hidden,
            }

            public string position;

            public Position POSITION {
                get {
                    return GetPosition(this.position);
                }
            }

            /// <summary>
            /// Static so position text can be checked without a Character; only the four exact
            /// names match, and anything else, null included, throws.
            /// </summary>
            public static Position GetPosition(string position) {
                switch (position) {
                case "Left":
                    return Position.Left;
                case "Center":
                    return Position.Center;
                case "Right":
                    return Position.Right;
                case "Hidden":
                    return Position.Hidden;
                default:
                    throw new InvalidOperationException();
                }
            }

            public Character() { }

            public Character(long id, string name, Type type, Position position)
            {
                this.id = id;
                this.name = name;
                this.type = type.ToString();
                this.position = position.ToString();
            }

            /// <summary>
            /// Reads TYPE, so unknown type text throws here instead of giving false.
            /// </summary>
            public bool IsNPC() {
                return this.TYPE == Type.NPC;
            }
        }

        public class Scenario
        {

            public Command[] commands;

            public Scenario() { }

            public Scenario(Command[] commands)
            {
                this.commands = commands;
            }
        }


        public class Command
        {

            public enum Type
            {
                Talk,
                Emote,
                ChangePosition,
                ChangePositionWithoutFocus,
                Voice,
                SE,
                Animation,
                MoveTalkWindow,
                SetBackgroundColor,
                TurnTalkWindow,
                TurnSkipButton,
                Wait,
                SetScreenColor,
                FadeInScreen,
                FadeOutScreen,
                SetBackground,
                ImpactShake,
                BeginShake,
                EndShake,
                SetBGM,
                StopBGM,
            }

            public string type;
            public int no;
            public string value;
            public string tag;
            public float r;
            public float g;
            public float b;

            public Type TYPE {
                get {
                    // Unlike Character, this parses through Utils.Enum and throws the supplied
                    // InvalidOperationException when no member matches.
                    return Utils.Enum<Type>.ParseOption(this.type, true)
                        .GetOrException(new InvalidOperationException());
                }
            }

            public Command() { }
            public Command(Type type, int no, string value, string tag, float r, float g, float b)
            {
                // Stores the Type by name so TYPE parses it back to the same member.
                this.type = type.ToString();
                this.no = no;
                this.value = value;
                this.tag = tag;
                this.r = r;
                this.g = g;
                this.b = b;
            }
        }

        public Setting setting;
        public Scenario scenario;

        public Story() { }

        public Story(Setting setting, Scenario scenario)
        {
            this.setting = setting;
            this.scenario = scenario;
        }
    }
}
