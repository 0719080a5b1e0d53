// Stand-in for the vendor's native SDK "Alnonex" (libAlnonex.so), which cannot be had here.
// Shared helpers of the market-data (nsq.cpp) and trading (ldp.cpp) parts: the config file, the
// log file and the fixed-size text fields. No network: all data comes from plain text files.
#pragma once

#include <condition_variable>
#include <cstdio>
#include <cstring>
#include <ctime>
#include <deque>
#include <functional>
#include <fstream>
#include <iconv.h>
#include <map>
#include <mutex>
#include <optional>
#include <sstream>
#include <string>
#include <sys/stat.h>
#include <thread>

namespace standin {

// Reads "[section]" and "key = value" lines into "section.key"; '#' and ';' start a comment.
// Returns false when the file cannot be read.
inline bool read_config(const std::string& path, std::map<std::string, std::string>& out) {
    std::ifstream in(path);
    if (!in) return false;
    std::string line, section;
    auto trim = [](std::string s) {
        size_t b = s.find_first_not_of(" \t\r"), e = s.find_last_not_of(" \t\r");
        return b == std::string::npos ? std::string() : s.substr(b, e - b + 1);
    };
    while (std::getline(in, line)) {
        line = trim(line);
        if (line.empty() || line[0] == '#' || line[0] == ';') continue;
        if (line[0] == '[') { section = trim(line.substr(1, line.find(']') - 1)); continue; }
        size_t eq = line.find('=');
        if (eq == std::string::npos) continue;
        out[section + "." + trim(line.substr(0, eq))] = trim(line.substr(eq + 1));
    }
    return true;
}

// A relative data file named in the config is taken from the config file's folder.
inline std::string beside(const std::string& config, const std::string& file) {
    if (file.empty() || file[0] == '/') return file;
    size_t slash = config.find_last_of('/');
    return slash == std::string::npos ? file : config.substr(0, slash + 1) + file;
}

inline int today() {
    time_t t = time(nullptr);
    tm lt{};
    localtime_r(&t, &lt);
    return (lt.tm_year + 1900) * 10000 + (lt.tm_mon + 1) * 100 + lt.tm_mday;
}

inline int now_hhmmssmmm() {
    timespec ts{};
    clock_gettime(CLOCK_REALTIME, &ts);
    tm lt{};
    localtime_r(&ts.tv_sec, &lt);
    return ((lt.tm_hour * 100 + lt.tm_min) * 100 + lt.tm_sec) * 1000 + int(ts.tv_nsec / 1000000);
}

// Copies text into a fixed char field, cut to size - 1 bytes and zero-terminated.
template <size_t N> inline void put(char (&dest)[N], const std::string& text) {
    std::memset(dest, 0, N);
    std::memcpy(dest, text.data(), text.size() < N - 1 ? text.size() : N - 1);
}

// Copies UTF-8 text into a fixed field that the C# side decodes as GBK (code page 936).
template <size_t N> inline void put_gbk(char (&dest)[N], const std::string& utf8) {
    std::memset(dest, 0, N);
    iconv_t cd = iconv_open("GBK", "UTF-8");
    if (cd == (iconv_t)-1) return;
    char* in = const_cast<char*>(utf8.data());
    size_t inLeft = utf8.size();
    char* out = dest;
    size_t outLeft = N - 1;
    iconv(cd, &in, &inLeft, &out, &outLeft);
    iconv_close(cd);
}

// Reads a fixed char field that may lack its terminator.
template <size_t N> inline std::string get(const char (&src)[N]) {
    return std::string(src, strnlen(src, N));
}

// Appends one line to <logPath>/<name>; the folder is made when it is missing.
class Log {
public:
    Log(const std::string& dir, const char* name) {
        if (dir.empty()) return;
        mkdir(dir.c_str(), 0755);
        path_ = dir + (dir.back() == '/' ? "" : "/") + name;
    }
    void write(const std::string& text) {
        std::lock_guard<std::mutex> lock(mutex_);
        if (FILE* f = path_.empty() ? nullptr : fopen(path_.c_str(), "a")) {
            fprintf(f, "%d %09d %s\n", today(), now_hhmmssmmm(), text.c_str());
            fclose(f);
        }
    }
private:
    std::string path_;
    std::mutex mutex_;
};

// The API thread of one instance and the queue of requests it works through: started once by
// Init, stopped by Release. Requests are queued, so they may be sent from inside a callback.
template <typename Work> class ApiThread {
public:
    std::mutex mutex;  // also guards the owner's state that requests and the thread share

    // -1 when it was started before.
    int start(std::function<void()> run) {
        std::lock_guard<std::mutex> lock(mutex);
        if (started_) return -1;
        started_ = true;
        thread_ = std::thread(std::move(run));
        return 0;
    }

    // -1 before start.
    int post(Work work) {
        std::lock_guard<std::mutex> lock(mutex);
        if (!started_) return -1;
        queue_.push_back(std::move(work));
        cv_.notify_all();
        return 0;
    }

    // On the thread: waits for work, for ready() or for the stop. False once stopping; else the
    // next work, if there is any, is in out.
    template <typename Ready> bool wait(std::optional<Work>& out, Ready ready) {
        std::unique_lock<std::mutex> lock(mutex);
        cv_.wait(lock, [&] { return stopping_ || !queue_.empty() || ready(); });
        if (stopping_) return false;
        if (!queue_.empty()) {
            out = std::move(queue_.front());
            queue_.pop_front();
        }
        return true;
    }

    void join() {
        if (thread_.joinable() && thread_.get_id() != std::this_thread::get_id()) thread_.join();
    }

    // Stops the thread; false when called on it, in which case the instance is left to it.
    bool stop() {
        {
            std::lock_guard<std::mutex> lock(mutex);
            stopping_ = true;
        }
        cv_.notify_all();
        if (thread_.joinable() && thread_.get_id() == std::this_thread::get_id()) {
            thread_.detach();
            return false;
        }
        join();
        return true;
    }

private:
    std::thread thread_;
    std::condition_variable cv_;
    std::deque<Work> queue_;
    bool started_ = false, stopping_ = false;
};

}  // namespace standin
