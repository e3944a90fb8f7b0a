// Stand-in for the backend's media: occasions, gift animations, the picture gallery and the
// pictures themselves (plain coloured PNGs made at start-up, and the uploaded ones).
using StbImageWriteSharp;

namespace WOK.Server
{
    public record OccasionItem(string Id, string Name, string Icon, string Image);
    public record AnimationItem(string Id, string Name, string Tag);
    public record GallerySubCategory(string Id, string CategoryId, string Name, string Image);
    public record GalleryImage(string Id, string SubCategoryId, string Image);

    public partial class Store
    {
        public readonly List<OccasionItem> Occasions = new();
        public readonly List<AnimationItem> Animations = new();
        public readonly List<GallerySubCategory> SubCategories = new();
        public readonly List<GalleryImage> GalleryImages = new();
        /// <summary>Pictures by file name.</summary>
        public readonly Dictionary<string, byte[]> Files = new();
        int colours;

        public string SaveImage(byte[] data)
        {
            string name = Guid.NewGuid().ToString("N") + (data[0] == 0x89 ? ".png" : ".jpg");
            lock (Lock) Files[name] = data;
            return name;
        }

        /// <summary>A plain PNG of the next colour.</summary>
        public string MakePng(int width, int height)
        {
            int n = ++colours;
            byte[] rgb = { (byte)(40 + n * 67 % 200), (byte)(40 + n * 131 % 200), (byte)(40 + n * 199 % 200) };
            var pixels = new byte[width * height * 3];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = rgb[i % 3];
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlue, stream);
            return SaveImage(stream.ToArray());
        }
    }

    public static class GalleryEndpoints
    {
        /// <summary>Occasions (the gallery's categories), each with two sub-categories of two pictures, and the 14 animations.</summary>
        public static void SeedMedia(this Store store)
        {
            string[] occasions = { "Birthday", "Thank You", "Congratulations", "Get Well Soon", "Christmas", "Just Because" };
            for (int i = 0; i < occasions.Length; i++)
            {
                var occasion = new OccasionItem("o" + (i + 1), occasions[i], store.MakePng(64, 64), store.MakePng(256, 128));
                store.Occasions.Add(occasion);
                foreach (var name in new[] { "Classic", "Bright" })
                {
                    var sub = new GallerySubCategory(Guid.NewGuid().ToString("N"), occasion.Id, name, store.MakePng(256, 128));
                    store.SubCategories.Add(sub);
                    store.GalleryImages.Add(new GalleryImage(Guid.NewGuid().ToString("N"), sub.Id, sub.Image));
                    store.GalleryImages.Add(new GalleryImage(Guid.NewGuid().ToString("N"), sub.Id, store.MakePng(256, 128)));
                }
            }
            string[] animations = { "No Animation:no_animation", "Balloons:balloon", "Balls:balls", "Birthday:birthday", "Champagne:champagne",
                "Christmas:christmas", "Fireworks:fireworks", "Flowers:flower", "Halloween:halloween", "Hearts:heart", "Paw Prints:pawprint",
                "Stars:stars", "Teddy Bear:teddybear", "Thanksgiving:thanksgiving" };
            for (int i = 0; i < animations.Length; i++)
            {
                var parts = animations[i].Split(':');
                store.Animations.Add(new AnimationItem((i + 1).ToString(), parts[0], parts[1]));
            }
        }

        public static object OccasionView(this Store store, OccasionItem o, HttpContext c) =>
            new { o.Id, o.Name, Icon = Store.Url(c, o.Icon), Image = Store.Url(c, o.Image) };

        public static void MapGallery(this RouteGroupBuilder api, Store store)
        {
            object Images(IEnumerable<GalleryImage> images, HttpContext c) => images.Select(i => new { i.Id, Image = Store.Url(c, i.Image) });

            api.MapGet("/occasions", (HttpContext c) => Reply.Ok(new { Occasions = store.Occasions.Select(o => store.OccasionView(o, c)) }));

            api.MapGet("/animations", () => Reply.Ok(new { store.Animations }));

            api.MapGet("/gallery/categories/{id}", (HttpContext c, string id) =>
            {
                if (!store.Occasions.Any(o => o.Id == id)) return Reply.Fail("Category not found", 404);
                var subs = store.SubCategories.Where(s => s.CategoryId == id).ToList();
                return Reply.Ok(new
                {
                    SubCategories = subs.Select(s => new { s.Id, s.Name, Image = Store.Url(c, s.Image) }),
                    Images = Images(store.GalleryImages.Where(i => subs.Any(s => s.Id == i.SubCategoryId)), c),
                });
            });

            api.MapGet("/gallery/sub-categories/{id}", (HttpContext c, string id) =>
                !store.SubCategories.Any(s => s.Id == id) ? Reply.Fail("Sub-category not found", 404)
                    : Reply.Ok(new { SubCategories = new object[0], Images = Images(store.GalleryImages.Where(i => i.SubCategoryId == id), c) }));

            api.MapGet("/images/{name}", (string name) =>
            {
                byte[] data;
                lock (store.Lock) store.Files.TryGetValue(name, out data);
                return data == null ? Reply.Fail("Picture not found", 404) : Results.File(data, name.EndsWith(".png") ? "image/png" : "image/jpeg");
            });
        }
    }
}
