// Stand-in of the plug-in SDK's share part (a device's gallery and share sheet): saves go to an album folder in persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Plugin_Ext
{
    public record Shared(string Kind, string Message, byte[] Bytes);

    public class SharePlugin
    {
        public static List<Shared> Sent = new List<Shared>();
        internal string videoObjectName;

        static string NewFile(string album, string prefix, string ext)
        {
            string dir = Path.Combine(Application.persistentDataPath, album);
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, prefix + "_" + (Directory.GetFiles(dir).Length + 1).ToString("D4") + ext);
        }

        public void SaveImage(string album, byte[] bytes, int length)
        {
            try
            {
                File.WriteAllBytes(NewFile(album, "IMG", ".jpg"), bytes.AsSpan(0, length).ToArray());
            }
            catch (Exception)
            {
                PluginManager.Instance.OnImageSaveFailed?.Invoke();
                return;
            }
            PluginManager.Instance.OnImageSaveSuccessed?.Invoke();
        }

        public void SaveVideo(string path, string album)
        {
            string answer = "OnSaveVideoSuccessed";
            try
            {
                File.Copy(path, NewFile(album, "VID", Path.GetExtension(path)));
            }
            catch (Exception)
            {
                answer = "OnSaveVideoFailed";
            }
            GameObject target = videoObjectName == null ? null : GameObject.Find(videoObjectName);
            if (target != null)
            {
                target.SendMessage(answer);
            }
        }

        public void SetGameObjectNameForVideo(string name)
        {
            videoObjectName = name;
        }

        public void ShareToEmail(string subject, string msg, byte[] bytes)
        {
            Share(new Shared("Email", msg, bytes));
        }

        public void ShareToMessage(string msg, byte[] bytes)
        {
            Share(new Shared("Message", msg, bytes));
        }

        public void ShareVideoToEmail(string subject, string msg, string path)
        {
            Share(new Shared("Email", msg, null));
        }

        public void ShareVideoToMessage(string msg, string path)
        {
            Share(new Shared("Message", msg, null));
        }

        static void Share(Shared shared)
        {
            Sent.Add(shared);
            PluginManager.Instance.OnShareDidSuccessed?.Invoke();
        }
    }
}
