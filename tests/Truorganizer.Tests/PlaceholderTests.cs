namespace Organizer.Tests { }
