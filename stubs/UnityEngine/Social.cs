// Stand-in for Unity's Social API: a default platform whose user cannot sign in, replaceable by the Play Games stand-in.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool, string> callback);
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new NoPlatform();

        public static ILocalUser localUser => Active.localUser;

        sealed class NoPlatform : ISocialPlatform
        {
            public ILocalUser localUser { get; } = new NoUser();
        }

        // Fails every sign-in; the answer comes on the loop thread at the next step, like a real platform's.
        sealed class NoUser : ILocalUser
        {
            public string id => "0";
            public string userName => "Uninitialized";
            public bool authenticated => false;

            public void Authenticate(Action<bool, string> callback) { EngineLoop.Post(() => callback?.Invoke(false, "no platform")); }

            public void Authenticate(Action<bool> callback) { EngineLoop.Post(() => callback?.Invoke(false)); }
        }
    }
}
