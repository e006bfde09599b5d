using System;

/// <summary>
/// A fixed pool of random values between min and max drawn from a seed, so every client built
/// with the same seed holds the same values in the same order. A draw reads the value at a
/// position and moves the position on by one, wrapping at the end of the pool.
/// </summary>
public class RndPool<T>
{
	private T[] _pool;
	private Random _random;
	private int _position;

	public RndPool(long seed, int count, T min, T max)
	{
		_random = new Random((int)seed);
		_pool = new T[count];

		double low = Convert.ToDouble(min);
		double range = Convert.ToDouble(max) - low;
		for (int i = 0; i < count; i++)
		{
			_pool[i] = (T)Convert.ChangeType(low + _random.NextDouble() * range, typeof(T));
		}
	}

	/// <summary>
	/// The next value after the pool's own position.
	/// </summary>
	public T Next()
	{
		return Next(ref _position);
	}

	/// <summary>
	/// The value at position, which then moves on by one; a caller keeps its own position, e.g.
	/// one started by GetRndPoint.
	/// </summary>
	public T Next(ref int position)
	{
		int index = ((position % _pool.Length) + _pool.Length) % _pool.Length;
		position = (index + 1) % _pool.Length;
		return _pool[index];
	}

	/// <summary>
	/// A random position in the pool to start drawing from.
	/// </summary>
	public int GetRndPoint()
	{
		return _random.Next(_pool.Length);
	}

	/// <summary>
	/// Puts the values in a new random order (Fisher-Yates).
	/// </summary>
	public void shuffle()
	{
		for (int i = _pool.Length - 1; i > 0; i--)
		{
			int j = _random.Next(i + 1);
			T value = _pool[i];
			_pool[i] = _pool[j];
			_pool[j] = value;
		}
	}
}
