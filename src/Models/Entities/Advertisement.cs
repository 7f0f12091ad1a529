/*
 * Holds an advertisement record and reads its optional story settings and scenario script as
 * Option values, returning None when a field is null or the options text cannot be parsed.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
    public class Advertisement
    {
        public long id;
        public string options;
        public string scenarioScript;

        public Advertisement()
        {
        }

        Option<string> GetOption()
        {
            if (options == null)
            {
                return new None<string>();
            }
            else
            {
                return new Some<string>(options);
            }
        }

        /// <summary>
        /// 広告で再生するストーリー情報
        /// </summary>
        public Option<StoryOption> GetStoryOption()
        {
            var optionString = GetOption();
            if (!optionString.IsDefined()) return new None<StoryOption>();
            var s = optionString.GetOrException(null);
            // Options are comma separated: a numeric background id, then an optional type; e.g.
            // "12, special" gives id 12 and type "special", and any parts after the second are
            // ignored.
            var elements = s.Trim().Split(',');
            try
            {
                var backgroundId = long.Parse(elements[0].Trim());
                var type = "normal";
                if (elements.Length > 1)
                {
                    type = elements[1].Trim();
                }
                return new Some<StoryOption>(new StoryOption(backgroundId, type));
            }
            catch (System.Exception)
            {
                // A non-numeric id, or any other error during parsing, gives None instead of
                // throwing.
                return new None<StoryOption>();
            }
        }

        public Option<string> GetScenarioScript()
        {
            if (scenarioScript == null)
            {
                return new None<string>();
            }
            else
            {
                return new Some<string>(scenarioScript);
            }
        }

        public class StoryOption
        {
            public long backgroundId;
            public string type;

            public StoryOption(long backgroundId, string type)
            {
                this.backgroundId = backgroundId;
                this.type = type;
            }
        }
    }

}
