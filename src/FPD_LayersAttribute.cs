/*
 * A property attribute that carries no data.
 */
using UnityEngine;

public class FPD_LayersAttribute : PropertyAttribute
{
	public FPD_LayersAttribute()
	{
		
	}
}
