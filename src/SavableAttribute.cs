/*
 * Attribute storing a name, returned by GetName, and a public version field set to 1.0 on
 * construction.
 */
using System;
using System.Linq;


	[AttributeUsage(AttributeTargets.All)]
	public class SavableAttribute : System.Attribute
	{
	    string name;
	    public double version;  //version number
	 
	    public SavableAttribute(string name)
	    {
	        this.name = name;
	        version = 1.0;
	    }
	 
	    public string GetName()
	    {
	        return name;
	    }
	}
