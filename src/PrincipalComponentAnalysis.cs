using System;
using System.Collections.Generic;
using UnityEngine;

public static class PrincipalComponentAnalysis
{
	/// <summary>
	/// Finds the mean of the points and the principal axes of their spread: the eigenvectors of the
	/// 3x3 covariance matrix, sorted by decreasing eigenvalue (the variance along each), so
	/// vectors[0] is the main direction. No points give a zero mean, zero values and the x, y and
	/// z axes.
	/// </summary>
	public static void Analyse(IList<Vector3> points, out Vector3 mean, out float[] values, out Vector3[] vectors)
	{
		int count = points.Count;
		double mx = 0, my = 0, mz = 0;
		for (int i = 0; i < count; i++)
		{
			Vector3 p = points[i];
			mx += p.x;
			my += p.y;
			mz += p.z;
		}
		if (count > 0)
		{
			mx /= count;
			my /= count;
			mz /= count;
		}
		mean = new Vector3((float)mx, (float)my, (float)mz);

		// Covariance, symmetric.
		double[,] a = new double[3, 3];
		for (int i = 0; i < count; i++)
		{
			Vector3 p = points[i];
			double[] d = { p.x - mx, p.y - my, p.z - mz };
			for (int r = 0; r < 3; r++)
			{
				for (int c = r; c < 3; c++)
				{
					a[r, c] += d[r] * d[c];
				}
			}
		}
		for (int r = 0; r < 3; r++)
		{
			for (int c = r; c < 3; c++)
			{
				a[r, c] = count > 0 ? a[r, c] / count : 0;
				a[c, r] = a[r, c];
			}
		}

		// Jacobi rotations: each one zeroes an off-diagonal entry; the rotations, multiplied
		// together, hold the eigenvectors in their columns.
		double[,] v = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
		for (int sweep = 0; sweep < 50; sweep++)
		{
			double off = a[0, 1] * a[0, 1] + a[0, 2] * a[0, 2] + a[1, 2] * a[1, 2];
			double diagonal = a[0, 0] * a[0, 0] + a[1, 1] * a[1, 1] + a[2, 2] * a[2, 2];
			if (off <= 1e-24 * diagonal || off == 0)
			{
				break;
			}
			for (int p = 0; p < 2; p++)
			{
				for (int q = p + 1; q < 3; q++)
				{
					if (a[p, q] == 0)
					{
						continue;
					}
					double theta = (a[q, q] - a[p, p]) / (2 * a[p, q]);
					double t = (theta >= 0 ? 1 : -1) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
					double cos = 1 / Math.Sqrt(t * t + 1);
					double sin = t * cos;

					for (int k = 0; k < 3; k++)
					{
						double akp = a[k, p], akq = a[k, q];
						a[k, p] = cos * akp - sin * akq;
						a[k, q] = sin * akp + cos * akq;
					}
					for (int k = 0; k < 3; k++)
					{
						double apk = a[p, k], aqk = a[q, k];
						a[p, k] = cos * apk - sin * aqk;
						a[q, k] = sin * apk + cos * aqk;
					}
					for (int k = 0; k < 3; k++)
					{
						double vkp = v[k, p], vkq = v[k, q];
						v[k, p] = cos * vkp - sin * vkq;
						v[k, q] = sin * vkp + cos * vkq;
					}
				}
			}
		}

		int[] order = { 0, 1, 2 };
		Array.Sort(order, (i, j) => a[j, j].CompareTo(a[i, i]));

		values = new float[3];
		vectors = new Vector3[3];
		for (int i = 0; i < 3; i++)
		{
			int c = order[i];
			values[i] = (float)a[c, c];
			vectors[i] = new Vector3((float)v[0, c], (float)v[1, c], (float)v[2, c]);
		}
	}
}
