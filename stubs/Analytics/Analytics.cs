// Stand-in for Segment's Analytics package (namespaces Segment, Segment.Model). Nothing is sent: the
// client keeps each identify, screen and track call in memory (Actions).
using System.Collections.Generic;
using Segment.Model;

namespace Segment
{
    public static class Analytics
    {
        public static Client Client { get; private set; }

        public static void Initialize(string writeKey)
        {
            Client = new Client(writeKey);
        }
    }

    public class Client
    {
        private readonly List<BaseAction> _actions = new List<BaseAction>();

        public Client(string writeKey)
        {
            WriteKey = writeKey;
        }

        public string WriteKey { get; }

        /// <summary>
        /// The calls made, oldest first.
        /// </summary>
        public IReadOnlyList<BaseAction> Actions
        {
            get { lock (_actions) return _actions.ToArray(); }
        }

        public void Identify(string userId, IDictionary<string, object> traits, Options options) =>
            Keep(new BaseAction("identify", userId, null, traits, options));

        public void Screen(string userId, string name, IDictionary<string, object> properties, Options options) =>
            Keep(new BaseAction("screen", userId, name, properties, options));

        public void Track(string userId, string eventName, IDictionary<string, object> properties, Options options) =>
            Keep(new BaseAction("track", userId, eventName, properties, options));

        private void Keep(BaseAction action)
        {
            lock (_actions) _actions.Add(action);
        }
    }
}

namespace Segment.Model
{
    /// <summary>
    /// One call: its type (identify, screen, track), the user, the screen or event name, the traits or
    /// properties, and the options.
    /// </summary>
    public class BaseAction
    {
        public BaseAction(string type, string userId, string name, IDictionary<string, object> properties, Options options)
        {
            Type = type;
            UserId = userId;
            Name = name;
            Properties = properties;
            Options = options;
        }

        public string Type { get; }
        public string UserId { get; }
        public string Name { get; }
        public IDictionary<string, object> Properties { get; }
        public Options Options { get; }
    }

    public class Options
    {
        public Context Context { get; private set; }

        public Options SetContext(Context context)
        {
            Context = context;
            return this;
        }
    }

    public class Context : Dictionary<string, object>
    {
    }

    public class Traits : Dictionary<string, object>
    {
    }
}
