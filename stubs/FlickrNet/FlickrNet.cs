namespace FlickrNet { }
