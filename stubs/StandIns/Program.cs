// Stand-ins for the outside parties of the TORVOTEC app (not their real code): see StandIn.cs.
// --no-desktop leaves the Ralbevel desktop client out.
StandIns.StandIn.Build(7443, args.Contains("--no-desktop") ? null : 1443).Run();
