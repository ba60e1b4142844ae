namespace OAuth { }
