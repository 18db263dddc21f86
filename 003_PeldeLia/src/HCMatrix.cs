/*
 * Holds a 3x3 affine matrix whose top two rows carry the transform: x' = E[0,0]x + E[0,1]y +
 * E[0,2] and y' = E[1,0]x + E[1,1]y + E[1,2]. Rotate, Translate, Scale and Sheer each build a
 * small matrix and fold it in through Multiply, whose order depends on that matrix's Before flag.
 * GetNative builds a CoreGraphics copy only when needed and caches it, and every change clears
 * NativeSet so the next call rebuilds it.
 */
using System;
using MonoMac.CoreGraphics;

namespace PeldeLia
{
	public class HCMatrix
	{
		private double[,] E=new double[3,3];
		/// <summary>
		/// Multiply computes M·E, so M is applied after the current transform; when this flag is
		/// set on M it computes E·M instead, which applies M first.
		/// </summary>
		public bool Before=false;
		private bool NativeSet=false;
		private CGAffineTransform MyNative=new CGAffineTransform();

		public HCMatrix ()
		{
			E[0,0]=1;
			E[1,1]=1;
			E[2,2]=1;
		}

		/// <summary>
		/// Takes the six values in CGAffineTransform order a, b, c, d, tx, ty: E1 and E2 fill the
		/// first column, and E5 and E6 the translation column.
		/// </summary>
		public HCMatrix (double E1,double E2,double E3,double E4,double E5,double E6)
		{
			E[0,0]=E1;
			E[1,0]=E2;
			E[0,1]=E3;
			E[1,1]=E4;
			E[0,2]=E5;
			E[1,2]=E6;
			E[2,2]=1;
		}

		public HCMatrix Duplicate()
		{
			HCMatrix n=new HCMatrix();
			for (int i=0;i<3;i++)
				for (int j=0;j<3;j++)
					n[i,j]=this[i,j];
			return n;
		}
		public double this[int i,int j]
		{
			get
			{
				return E[i,j];
			}
			set
			{
				E[i,j]=value;
				NativeSet=false;
			}
		}

		public void TransformPoints(HCPointD[] P)
		{
			// Results go to a scratch array first, so each new Y is computed from the point's
			// original X and not from the X just replaced.
			HCPointD[] PP=new HCPointD[P.Length];
			for (int i=0;i<P.Length;i++)
			{
				PP[i].X=E[0,0]*P[i].X+E[0,1]*P[i].Y+E[0,2];
				PP[i].Y=E[1,0]*P[i].X+E[1,1]*P[i].Y+E[1,2];
			}
			for (int i=0;i<P.Length;i++)
			{
				P[i].X=PP[i].X;
				P[i].Y=PP[i].Y;
			}
			NativeSet=false;
		}

		public void TransformPoints(HCPoint[] P)
		{
			HCPoint[] PP=new HCPoint[P.Length];
			for (int i=0;i<P.Length;i++)
			{
				PP[i].X=(int)Math.Round(E[0,0]*P[i].X+E[0,1]*P[i].Y+E[0,2]);
				PP[i].Y=(int)Math.Round(E[1,0]*P[i].X+E[1,1]*P[i].Y+E[1,2]);
			}
			for (int i=0;i<P.Length;i++)
			{
				P[i].X=PP[i].X;
				P[i].Y=PP[i].Y;
			}
			NativeSet=false;
		}

		public void Multiply(HCMatrix M)
		{
			if (M.Before)
			{
				MultiplyBefore(M);
				return;
			}
			double[,] E2=new double[3,3];
			for (int i=0;i<3;i++)
				for (int j=0;j<3;j++)
					for (int t=0;t<3;t++)
						E2[i,j]+=E[t,j]*M[i,t];

			E=E2;
			NativeSet=false;
		}

		public void MultiplyBefore(HCMatrix M)
		{
			double[,] E2=new double[3,3];
			for (int i=0;i<3;i++)
				for (int j=0;j<3;j++)
					for (int t=0;t<3;t++)
						E2[i,j]+=M[t,j]*E[i,t];

			E=E2;
			NativeSet=false;
		}
		public void Rotate(double Angle)
		{
			// Converts degrees to radians; for example, 90 gives pi/2, with cos about 0 and sin 1,
			// so the new matrix is about (0,1,-1,0).
			Angle=(float)(Angle/180*Math.PI);
			float a=(float)Math.Cos(Angle);
			float b=(float)Math.Sin(Angle);
			HCMatrix M=new HCMatrix(a,b,-b,a,0,0);
			Multiply(M);
			NativeSet=false;

		}
		public void RotateAt(double Angle,HCPointD P)
		{
			Translate(-P.X,-P.Y);
			Rotate(Angle);
			Translate(P.X,P.Y);
			NativeSet=false;

		}

		public void Translate(double X,double Y)
		{
			HCMatrix M=new HCMatrix(1,0,0,1,X,Y);
			Multiply(M);
			NativeSet=false;

		}

		public void Scale(double X,double Y)
		{
			HCMatrix M=new HCMatrix(X,0,0,Y,0,0);
			Multiply(M);
			NativeSet=false;
		}

		public void Sheer(double X,double Y)
		{
			HCMatrix M=new HCMatrix(1,Y,X,1,0,0);
			Multiply(M);
			NativeSet=false;

		}

		public CGAffineTransform GetNative()
		{
			if (NativeSet==false)
			{
				MyNative = new MonoMac.CoreGraphics.CGAffineTransform((float)E[0, 0], (float)E[1, 0], (float)E[0, 1], (float)E[1, 1], (float)E[0, 2], (float)E[1, 2]);
				NativeSet=true;
			}
			return MyNative;
		}

		public override string ToString()
		{
			return "RMatrix["+E[0,0]+","+E[1,0]+","+E[0,1]+","+E[1,1]+","+E[0,2]+","+E[1,2]+"]";
		}

	}
}
