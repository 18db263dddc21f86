using System;
using System.IO;
using PeldeLia;

namespace DalraNia.Exporters
{
    class AviWriter
    {
        int frameRate;

        int frameCount;

        int currentFrameNumber;

        int frameWidth;
        int frameHeight;

        int bitCount;	// bits per pixel

        int frameBufferSize;	// bytes per frame
        byte[] frameBuffer;	// one frame to use as a buffer

        int dataOffset;
        // start of current frame datachunk

        int[] frameDataIndex;
        // array of data datachunk offsets

        int posInFile;
        // current position in file

        FileStream fileOutputStream;

        /// <summary>
        /// Writes the whole header at once from nFrames, so the frame count must be known before
        /// any frame is added.
        /// </summary>
        public AviWriter(string fileName, string waveFileName, int width, int height, int nFrames, int framesPerSecond)
        {
            //Set up some variables
            frameWidth = width;
            frameHeight = height;
            frameCount = nFrames;
            frameRate = framesPerSecond;
            bitCount = 24;	// bits per pixel (must be 16 or 24)
            // With a scale of 1 the rate field equals frames per second.
            int aviTimeScale = 1;	// (never tried changing it)

            // frames must be rectangular, no odd size; width must be divisible by 4:

            if (((frameWidth & 3) != 0) | ((frameHeight & 1) != 0))
            {
                throw new System.Exception("Bad frame format. Width must be divisible by 4, and height by 2");

            }

            fileOutputStream = new FileStream(fileName, FileMode.Create);

            // (24 + 1) / 8 floors to 3 bytes per pixel; e.g. 800 x 600 gives 1,440,000 bytes per
            // frame.
            frameBufferSize = frameWidth * frameHeight * (int)Math.Floor((double)(bitCount + 1) / 8);
            frameBuffer = new byte[frameBufferSize];

            frameDataIndex = new int[frameCount];

            //Standard sizes for AVI header
            int headerChunkSize = 2048 + 16;
            int strlSize = 192; // size of stream list datachunk
            // Each idx1 entry is 16 bytes plus an 8-byte chunk header; e.g. 10 frames give 168
            // bytes.
            int idxSize = frameCount * 16 + 8; // the index datachunk isn't in the main list
            // Each frame adds an 8-byte "00db" header to its pixel bytes; the extra 12 covers the
            // movi list header.
            int datSize = (frameBufferSize + 8) * frameCount + 12;

            // 204 is the fixed count of header bytes between the RIFF size field and the movi
            // list.
            int riffChunkSize = 204 + datSize + idxSize;

            ccOut("RIFF");
            dWordOut(riffChunkSize);
            ccOut("AVI ");

            // first list, the header
            ccOut("LIST");
            dWordOut(strlSize);
            ccOut("hdrl");

            // AVI stream header
            ccOut("avih");
            dWordOut(56); // number of bytes in the remainder of this datachunk
            // Whole microseconds, truncated; e.g. 24 fps gives 41666.
            dWordOut((int)Math.Floor((double)(1000000.0 / frameRate))); // microseconds_pr_frame
            dWordOut(frameBufferSize * frameRate); // max bytes per second ?
            dWordOut(0); // usually zero
            dWordOut(headerChunkSize);
            dWordOut(frameCount); // number frames in the avi

            dWordOut(0);
            dWordOut(aviTimeScale);
            dWordOut(frameBufferSize); // size of one frame in bytes
            dWordOut(frameWidth);
            dWordOut(frameHeight);
            dWordOut(0); //dwReserved[0]
            dWordOut(0); //dwReserved[1]
            dWordOut(0); //dwReserved[2]
            dWordOut(0); //dwReserved[3]
            // The video stream list
            ccOut("LIST");
            dWordOut(116); // number of bytes in the remainder of this lists
            ccOut("strl");

            // The video stream header
            ccOut("strh");
            dWordOut(56); // bytes in the rest of the datachunk
            ccOut("vids");
            dWordOut(0); // no compression
            dWordOut(0); // no flags and no special priority, no language
            wordOut(0); // initial frames
            wordOut(0); // stream starts at scenario time 0
            dWordOut(0);
            dWordOut(aviTimeScale); // rate/scale -> fps
            dWordOut(frameRate); //  rate
            dWordOut(0); // start time of stream
            dWordOut(frameCount); // stream length in frames
            dWordOut(frameBufferSize); // max bytes in chunk
            dWordOut(0); // no special quality flags (now we are probably in trouble)
            dWordOut(0); // length of each sample, so size may vary
            wordOut(0);
            wordOut(0);
            wordOut(frameWidth); // may be larger than actual width
            wordOut(frameHeight);   // ditto

            // The stream format header (uses some stuff from BITMAPINFOHEADER)
            ccOut("strf");
            dWordOut(40); // bytes in this header datachunk
            dWordOut(40); // bytes that are relevant

            dWordOut(frameWidth); // width of image
            dWordOut(frameHeight);

            wordOut(1); // number of planes for the target device
            wordOut(bitCount); // number of bits per pixel

            dWordOut(0); // compression type, 0 = none
            dWordOut(frameBufferSize);

            dWordOut(0); // X pixels per meter can be assumed to be 0
            dWordOut(0);  // Y pixels per meter can be assumed to be 0

            dWordOut(0); // number of colors used
            dWordOut(0); // number of important colors

            // Start of the movie chunk:
            ccOut("LIST");
            dWordOut(datSize - 8); // size of datachunk including movie chunk
            ccOut("movi");

            // now dataOffset points to the start of the first
            // frame-datachunk, which is a good figure to store
            // because all other datachunks can be found from
            // that number.
            dataOffset = 4;

            // frame no 0 is the first
            currentFrameNumber = 0;
        }

        public void AddImage(HCImage NewImage)
        {
            if (NewImage != null)
            {
                if (NewImage.Width == frameWidth && NewImage.Height == frameHeight)
                {
                    int w = NewImage.Width;
                    int h = NewImage.Height;

                    try
                    {
                        unsafe
                        {
                            // Pixels are read as 4 bytes each, skipping byte 0 and taking bytes 1
                            // to 3 as red, green and blue.
                            byte* d = (byte*)(NewImage.CreatePointerToData().ToPointer());

                            for (int y = 0; y < h; y++)
                            {
                                for (int x = 0; x < w; x++)
                                {
                                    setPixel(x, y, d[1], d[2], d[3]);
                                    d += 4;
                                }
                            }
                            NewImage.ReleasePointerToData();
                        }
                    }
                    catch { }
                }
            }
            // Called even when the image is null or the wrong size, so the previous frame's pixels
            // are written again and the frame count still advances.
            addFrame();
        }

        public void addFrame()
        {
            // Guards the fixed-size frameDataIndex array allocated from nFrames.
            if (currentFrameNumber >= frameCount)
            {
                throw new System.Exception("Can't add frame " + (currentFrameNumber + 1) + ", only " + frameCount + " allocated");
            }

            // store the position of the frame in case the
            // user wants an non-consecutive index datachunk

            frameDataIndex[currentFrameNumber] = dataOffset;

            ccOut("00db");
            dWordOut(frameBufferSize);

            // write the pixels to file

            fileOutputStream.Write(frameBuffer, 0, frameBuffer.Length);
            // Keeps dataOffset pointing at the next chunk: 8 header bytes plus the pixel data.
            dataOffset += 8 + frameBufferSize;
            currentFrameNumber++;
        }

        // Output a WORD (2 bytes) with 'intel' byte order
        public void wordOut(int i)
        {
            int b0, b1;
            b0 = i & 255;
            i = i >> 8;
            b1 = i & 255;
            fileOutputStream.WriteByte((byte)b0);
            fileOutputStream.WriteByte((byte)b1);
            posInFile += 2;
        }

        // Output a DWORD (4 bytes) with 'intel' byte order
        public void dWordOut(int i)
        {
            int b;
            for (int ii = 0; ii < 4; ++ii)
            {
                b = i & 255;
                i = i >> 8;
                fileOutputStream.WriteByte((byte)b);
            }
            posInFile += 4;
        }

        // Output n ByteChars of a string
        public void ccOut(string text)
        {
            // Always writes exactly 4 characters; shorter text throws and longer text is cut off.
            for (int i = 0; i < 4; ++i)
            {
                fileOutputStream.WriteByte((byte)text[i]);
            }
            posInFile += 4;
        }

        public void close()
        {

            // write the index
            // the index:
            // size of the idx1 element = number of frames * 16

            int sizeOfIdx = frameCount * 16;

            // output an index of 16 bytes per frame
            // this consumes a 8 + nFrames * 16 bytes complete.
            ccOut("idx1");
            dWordOut(sizeOfIdx);

            // now, for each frame, make an entry:
            for (int f = 0; f < frameCount; f++)
            {
                ccOut("00db");

                // flags
                dWordOut(16);

                // this number tells you where the frame datachunk is.
                // here we remember the number we calculated when writing:
                dWordOut(frameDataIndex[f]);

                dWordOut(frameBufferSize);
            }
            // no more actions
            fileOutputStream.Close();
        }

        public void setPixel(int x, int y, int r, int g, int b)
        {
            // rows are stored bottom-up
            y = frameHeight - (y + 1);

            //Save from non-existant pixels
            if ((x < 0) | (y < 0) | (x > frameWidth) | (y > frameHeight)) { return; }

            // Three bytes per pixel in blue, green, red order.
            int pixel = (y * frameWidth + x) * 3;

            frameBuffer[pixel] = (byte)b;
            frameBuffer[pixel + 1] = (byte)g;
            frameBuffer[pixel + 2] = (byte)r;
        }

        private void clearFrame(int r, int g, int b)
        {
            for (int i = 0; i < frameBufferSize; i += 3)
            {
                frameBuffer[i] = (byte)b;
                frameBuffer[i + 1] = (byte)g;
                frameBuffer[i + 2] = (byte)r;
            }
        }

        // tell the reader class that something is wrong
        public void errMessage(string s)
        {
            MessageForm.Show(s, "~Error", "Error", MessageBoxButtons.OK);
        }
    }
}
