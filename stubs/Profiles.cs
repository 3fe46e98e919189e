// Replacement for the outside profile and account services: one local profile, its settings and
// the avatar bundle. Sign-in is not rebuilt: the program runs with the local profile "auto".
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ralvania.Profiles
{
    public interface IProfile
    {
        string Id { get; }
        string Nickname { get; }
        T Get<T>() where T : class;
    }

    /// <summary>A profile holds its id, nickname and any settings objects attached to it.</summary>
    public class Profile : IProfile
    {
        readonly Dictionary<Type, object> parts = new Dictionary<Type, object>();

        public Profile(string id, string nickname)
        {
            Id = id;
            Nickname = nickname;
        }

        public string Id { get; }
        public string Nickname { get; }
        public T Get<T>() where T : class => parts.TryGetValue(typeof(T), out var part) ? (T)part : null;
        public void Set<T>(T part) where T : class { parts[typeof(T)] = part; }
    }
}

namespace TalreLin.AccountServices.Profiles
{
    public class ProfileSettings
    {
        public int Avatar { get; set; }
    }
}

namespace TalreLin.AccountServices.Profiles.Views
{
    /// <summary>Avatar images by number, from Resources "Avatars/&lt;n&gt;"; null when absent.</summary>
    public class ProfileAvatarBundle
    {
        public Sprite GetAvatar(int avatar)
        {
            var texture = Resources.Load("Avatars/" + avatar) as Texture2D;
            return texture == null ? null : new Sprite { texture = texture };
        }
    }
}
