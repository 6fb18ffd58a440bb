// Stand-in for OpenOffice's service manager, which File > Export obtains as the type "object" of the
// assembly "com.sun.star.ServiceManager". OpenOffice is a host program that is not rebuilt here: the
// stand-in only lets the program obtain it.

/// <summary>
/// The service manager that File > Export creates.
/// </summary>
public class @object
{
}
