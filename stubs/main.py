# Stand-in for the hand-tracking server that the menu launches (the real one reads a webcam).
# It sends one UDP datagram a frame, about 30 a second, to 127.0.0.1 port 8080: the lines of the
# file named by HAND_FRAMES, each "[x0,y0,z0,...,x20,y20,z20,height,width,handType,refDist,depth]".
# It replays the file in a loop, reading it again at each pass; with no file it sends nothing.
import os
import socket
import time

sock = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
while True:
    path = os.environ.get("HAND_FRAMES")
    lines = []
    if path and os.path.isfile(path):
        with open(path) as f:
            lines = [line.strip() for line in f if line.strip()]
    if not lines:
        time.sleep(1)
    for line in lines:
        sock.sendto(line.encode(), ("127.0.0.1", 8080))
        time.sleep(1 / 30)
