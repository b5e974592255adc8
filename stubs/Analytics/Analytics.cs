// Stand-in for Segment's Analytics package (namespaces Segment, Segment.Model). An analytics service is
// not rebuilt: nothing is sent, and identify, screen and track do nothing.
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
        public Client(string writeKey)
        {
            WriteKey = writeKey;
        }

        public string WriteKey { get; }

        public void Identify(string userId, IDictionary<string, object> traits, Options options)
        {
        }

        public void Screen(string userId, string name, IDictionary<string, object> properties, Options options)
        {
        }

        public void Track(string userId, string eventName, IDictionary<string, object> properties, Options options)
        {
        }
    }
}

namespace Segment.Model
{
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
