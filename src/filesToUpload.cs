namespace Organizer
{
    /// <summary>A file waiting for the Flickr backup: file_name is the album (the folder it is in).</summary>
    public class filesToUpload
    {
        public string file_name { get; set; }
        public string full_path { get; set; }

        public filesToUpload(string file_name, string full_path)
        {
            this.file_name = file_name;
            this.full_path = full_path;
        }
    }
}
