namespace Organizer
{
    /// <summary>A file waiting for the Flickr backup, with its album (the folder it is in).</summary>
    public class filesToUpload
    {
        public string album_name { get; set; }
        public string full_path { get; set; }

        public filesToUpload(string album_name, string full_path)
        {
            this.album_name = album_name;
            this.full_path = full_path;
        }
    }
}
