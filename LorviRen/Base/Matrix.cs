/*
 * Holds a 4x4 transform in row-vector form: a vertex is a row (x, y, z, 1) multiplied on the left,
 * so translation sits in row 3. Each Translate, Scale and Rotate call builds a fresh identity
 * matrix, fills in a few entries and passes it to MultMatrix. MultMatrix appends it on the right
 * of the current matrix, so in TransformVertex the transforms act on a vertex in the order they
 * were called. Angles are in degrees.
 */
using System;

namespace LorviRen.Base
{
    public class Matrix
    {
        /// <summary>
        /// Only the reference is fixed. Elements can still be written through it, and Translate,
        /// Scale and the Rotate methods rely on this to fill their temporary matrices.
        /// </summary>
        public double[,] mData //public access is read only
        {
            get
            {
                return mdata;
            }
        }
        private double[,] mdata = new double[4,4];
        

        public Matrix()
        {
            LoadIdentity();
        }
        
        /// <summary>
        /// The field initializer allocates mdata before Set runs, so the copy has its own array and
        /// later changes to m do not reach it.
        /// </summary>
        public Matrix(Matrix m)
        {
            Set(m);
        }


        public void LoadIdentity()
        {
            int i;
            int j;

            for (i = 0; i < 4; i++)
            {
                for (j = 0; j < 4; j++)
                {
                    if (i == j)
                    {
                        mdata[i, j] = 1.0;
                    }
                    else
                    {
                        mdata[i, j] = 0.0;
                    }
                }
            }
        }




        /// <summary>
        /// The fourth column is ignored and w is taken as 1, so there is no perspective divide.
        /// Example: after Translate(1, 2, 3), the vertex (0, 0, 0) becomes (1, 2, 3).
        /// </summary>
        public Vertex TransformVertex(Vertex V)
        {
            return new Vertex(
            V.X * mdata[0, 0] + V.Y * mdata[1, 0] + V.Z * mdata[2, 0] + mdata[3, 0],
            V.X * mdata[0, 1] + V.Y * mdata[1, 1] + V.Z * mdata[2, 1] + mdata[3, 1],
            V.X * mdata[0, 2] + V.Y * mdata[1, 2] + V.Z * mdata[2, 2] + mdata[3, 2]);
        }



        /// <summary>
        /// Computes this = this * m. The result is built in a separate matrix because each element
        /// reads a whole row of mdata, and writing in place would corrupt later sums. The separate
        /// matrix also gives the right answer when m is this matrix.
        /// </summary>
        public void MultMatrix(Matrix m)
        {
            Matrix result = new Matrix();
            int i, j, k;

            for (i = 0; i < 4; i++)
            {
                for (j = 0; j < 4; j++)
                {
                    result.mdata[i, j] = 0.0;
                    for (k = 0; k < 4; k++)
                    {
                        result.mdata[i, j] += mdata[i, k] * m.mData[k, j];
                    }
                }
            }
            // Copies element by element, so this matrix never shares result's array.
            Set(result);
        }


        public void Set(Matrix m)
        {
            int i;
            int j;


            for (i = 0; i < 4; i++)
            {
                for (j = 0; j < 4; j++)
                {
                    mdata[i, j] = m.mData[i, j];
                }
            }
        }





        /// <summary>
        /// Offsets go in row 3 because vertices are row vectors, matching TransformVertex.
        /// </summary>
        public void Translate(double x, double y, double z)
        {
            Matrix m = new Matrix();

            m.mData[3, 0] = x;
            m.mData[3, 1] = y;
            m.mData[3, 2] = z;

            this.MultMatrix(m);
        }



        public void Translate(Position P)
        {
            this.Translate(P.X, P.Y, P.Z);
        }



        /// <summary>
        /// A factor of 0 collapses that axis, and the matrix can no longer be undone.
        /// </summary>
        public void Scale(double x, double y, double z)
        {

            Matrix m = new Matrix();

            m.mData[0, 0] = x;
            m.mData[1, 1] = y;
            m.mData[2, 2] = z;

            this.MultMatrix(m);
        }



        public void Scale(Scale S)
        {
            this.Scale(S.X, S.Y, S.Z);
        }



        public void RotateX(double angle)
        {
             double sine, cosine;
  Matrix m = new Matrix();

  // Degrees become radians. Example: 90 gives sine 1 and cosine 0.
  sine =  Math.Sin(angle * Math.PI / 180);
  cosine =  Math.Cos(angle * Math.PI / 180);

  m.mData[1, 1] = cosine;
  m.mData[2, 1] = -sine;
  m.mData[1, 2] = sine;
  m.mData[2, 2] = cosine;

  this.MultMatrix(m);
        }




        public void RotateY(double angle)
        {
            double sine, cosine;
  Matrix m = new Matrix();
  
  sine =  Math.Sin(angle * Math.PI / 180);
  cosine =  Math.Cos(angle * Math.PI / 180);

  m.mData[0, 0] = cosine;
  m.mData[2, 0] = sine;
  m.mData[0, 2] = -sine;
  m.mData[2, 2] = cosine;

  this.MultMatrix(m);
        }



        public void RotateZ(double angle)
        {
             double sine, cosine;
  Matrix m = new Matrix();

  sine =  Math.Sin(angle * Math.PI / 180);
  cosine =  Math.Cos(angle * Math.PI / 180);

  // Example: with angle 90, the vertex (1, 0, 0) maps to (0, 1, 0).
  m.mData[0, 0] = cosine;
  m.mData[1, 0] = -sine;
  m.mData[0, 1] = sine;
  m.mData[1, 1] = cosine;

  this.MultMatrix(m);
        }



        /// <summary>
        /// Appends the three rotations in the named order, so for XYZ the X rotation acts on a
        /// vertex first. A value outside the six cases leaves the matrix unchanged.
        /// </summary>
        public void Rotate(Rotation r)
        {
            switch (r.RotationOrder)
            {
                case RotationOrder.XYZ:
                    this.RotateX(r.X);
                    this.RotateY(r.Y);
                    this.RotateZ(r.Z);
                    break;
                case RotationOrder.XZY:
                    this.RotateX(r.X);
                    this.RotateZ(r.Z);
                    this.RotateY(r.Y);
                    break;
                case RotationOrder.YXZ:
                    this.RotateY(r.Y);
                    this.RotateX(r.X);
                    this.RotateZ(r.Z);
                    break;
                case RotationOrder.YZX:
                    this.RotateY(r.Y);
                    this.RotateZ(r.Z);
                    this.RotateX(r.X);
                    break;
                case RotationOrder.ZXY:
                    this.RotateZ(r.Z);
                    this.RotateX(r.X);
                    this.RotateY(r.Y);
                    break;
                case RotationOrder.ZYX:
                    this.RotateZ(r.Z);
                    this.RotateY(r.Y);
                    this.RotateX(r.X);
                    break;
            }

        }



        /// <summary>
        /// Appends the same three rotations in the opposite order, so XYZ appends Z, then Y, then
        /// X. Any other order value leaves the matrix unchanged.
        /// </summary>
        public void RotateReverseOrder(Rotation r)
        {
            switch (r.RotationOrder)
            {
                case RotationOrder.XYZ:
                    this.RotateZ(r.Z);
                    this.RotateY(r.Y);
                    this.RotateX(r.X);
                    break;
                case RotationOrder.XZY:
                    this.RotateY(r.Y);
                    this.RotateZ(r.Z);
                    this.RotateX(r.X);
                    break;
                case RotationOrder.YXZ:
                    this.RotateZ(r.Z);
                    this.RotateX(r.X);
                    this.RotateY(r.Y);
                    break;
                case RotationOrder.YZX:
                    this.RotateX(r.X);
                    this.RotateZ(r.Z);
                    this.RotateY(r.Y);
                    break;
                case RotationOrder.ZXY:
                    this.RotateY(r.Y);
                    this.RotateX(r.X);
                    this.RotateZ(r.Z);
                    break;
                case RotationOrder.ZYX:
                    this.RotateX(r.X);
                    this.RotateY(r.Y);
                    this.RotateZ(r.Z);
                    break;
            }
        }

    }
}
