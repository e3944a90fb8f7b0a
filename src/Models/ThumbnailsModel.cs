/*
 * Supplies thumbnail textures by URL through three tiers: an in-memory list, PNG files in
 * persistent storage, and a remote download. GetThumbnailImage tries them in that order. A
 * downloaded texture is written to disk and added to memory, and a texture loaded from disk is
 * added to memory, so later requests are served earlier in the chain. ClearCache empties only the
 * memory tier and destroys its textures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{
    public class ThumbnailsModel : MonoBehaviour, IModel
    {
        /// <summary>
        /// When false, disk files are never read, although remote downloads are still written to
        /// disk.
        /// </summary>
        [HideInInspector]
        public bool UsePersistentCache = true;
        /// <summary>
        /// Memory cache keyed by file name without extension.
        /// </summary>
        List<ThumbnailData> Thumbnails = new List<ThumbnailData>();

        int maxSize = 512;

        public void Init(System.Action<IModel> OnInitCompleted, System.Action<IModel, string> OnInitFailed)
        {
            if (OnInitCompleted != null)
            {
                OnInitCompleted(this);
            }

        }
        public void GetThumbnailImage(string url, System.Action<Texture2D> OnSuccess)
        {
            // Keys use only the file name. For a URL ending in /img/abc.png, the memory key is abc
            // and the disk file is abc.png, so URLs that share a file name share one entry.
            string filename = Path.GetFileNameWithoutExtension(url);

            ThumbnailData thumbnail = GetThumbailFromCache(filename);
            if (thumbnail != null)
            {
                OnSuccess?.Invoke(thumbnail.Image);
                return;
            }

            // CheckIfThumbnailAvailable
            string imageFile = "/" + Path.GetFileName(url);
            bool thumbnailAvailable = false;

            //Check if this thumbnail is downloaded to local storage
            if (IsThumbnailAvailableInLocal(imageFile))
            {
                thumbnailAvailable = true;
            }

            if (thumbnailAvailable)
            {
                GetThumbnailFromLocal(url, filename, _texture =>
                {
                    OnSuccess?.Invoke(_texture);
                });
            }
            else
            {
                // If the download yields no texture, OnSuccess is never called.
                GetThumbnailFromRemote(url, filename, _texture =>
                {
                    OnSuccess?.Invoke(_texture);
                });
            }
        }



        ThumbnailData GetThumbailFromCache(string fileName)
        {
            return Thumbnails.Find(x => x.Name == fileName);
        }

        void StoreThumbnailToCache(string filename, Texture2D image, System.Action OnSuccess)
        {
            // An existing entry receives the new texture in place, so there is one entry per name.
            if (Thumbnails.Exists(x => x.Name == filename))
            {
                var found = Thumbnails.Find(x => x.Name == filename);
                found.Image = image;
            }
            else
            {
                ThumbnailData thumbnail = new ThumbnailData();
                thumbnail.Name = filename;
                thumbnail.Image = image;
                Thumbnails.Add(thumbnail);
            }

            if (OnSuccess != null)
            {
                OnSuccess();
            }
        }

        void GetThumbnailFromRemote(string url, string fileName, Action<Texture2D> OnSuccess)
        {
            LoadRemoteThumbnailImage(url, texture =>
            {
                if (texture != null)
                {
                    // Written as PNG whatever the source format, under the URL's file name with
                    // its original extension.
                    StoreThumbnailToLocalStorage(url, texture);
                    StoreThumbnailToCache(fileName, texture, () =>
                    {
                        OnSuccess?.Invoke(texture);
                    });
                }
            });
        }

        void LoadRemoteThumbnailImage(string path, Action<Texture2D> OnSuccess)
        {
            StartCoroutine(path.GetRemoteTexture(image =>
            {
                OnSuccess?.Invoke(image);
            }));
        }


        bool IsThumbnailAvailableInLocal(string imageFile)
        {
            // The file name here already starts with a slash, so it is appended to the persistent
            // data path directly.
            return UsePersistentCache && File.Exists(Application.persistentDataPath + imageFile);
        }

        void GetThumbnailFromLocal(string url, string fileName, Action<Texture2D> OnSuccess)
        {
            LoadLocalThumbnailImage(url, texture =>
            {
                if (texture != null)
                {
                    StoreThumbnailToCache(fileName, texture, () =>
                    {
                        OnSuccess?.Invoke(texture);
                    });
                }
                else
                {
                    // A file that exists but fails to load falls back to a fresh download, which
                    // also rewrites the file.
                    GetThumbnailFromRemote(url, fileName, image =>
                    {
                        OnSuccess?.Invoke(image);
                    });
                }
            });
        }
        void LoadLocalThumbnailImage(string url, Action<Texture2D> OnSuccess)
        {
            // Only the file name, not the full URL, is passed to GetLocalTexture.
            Path.GetFileName(url).GetLocalTexture(image =>
            {
                OnSuccess?.Invoke(image);
            });
        }


        void StoreThumbnailToLocalStorage(string url, Texture2D image)
        {
            File.WriteAllBytes(Application.persistentDataPath + "/" + Path.GetFileName(url), image.EncodeToPNG());
        }

        public void ClearCache()
        {
            // Textures handed out earlier are destroyed as well, so callers must not keep using
            // them; files on disk remain.
            foreach (var asset in Thumbnails)
            {
                Destroy(asset.Image);
            }
            Thumbnails.Clear();
        }

    }

}
