// The start: does the Unity player's part (filled in by the start issue).
using System;

namespace Player
{
	public static class Program
	{
		public static void Main(string[] args)
		{
		}
	}
}
