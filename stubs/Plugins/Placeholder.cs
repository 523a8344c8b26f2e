// Stand-ins for the outside plug-ins (see README.md): filled by their own issues.
