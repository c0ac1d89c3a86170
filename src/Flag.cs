/*
 * Wraps an int bit mask with in-place set, clear and toggle, each returning the updated value.
 */
using UnityEngine;

public class Flag {
	int m_Value;
	
	public Flag() : this(0) { }
	
	public Flag(int mask) {
		m_Value = mask;
	}
	
	public int value {
		get { return m_Value; }
	}
	
	public int TurnOn(int mask) {
		return m_Value |= mask;
	}
	
	public int TurnOff(int mask) {
		return m_Value &= ~mask;
	}
	
	public int Toggle(int mask) {
		return m_Value ^= mask;
	}
	
	/// <summary>
	/// True only when every bit in mask is set, so a mask of 0 always passes.
	/// </summary>
	public bool Check(int mask) {
		return (m_Value & mask) == mask;
	}
}
