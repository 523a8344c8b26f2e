// Stand-in for the Unity engine (see README.md): filled by its own issue.
