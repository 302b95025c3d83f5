// A placeholder for the outside library WFIND, whose only trace is Robot.cs's using; nothing from it is called.
namespace WFIND { }
